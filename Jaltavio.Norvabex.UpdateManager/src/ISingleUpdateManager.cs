namespace Jaltavio.Norvabex.UpdateManagerInterfaces
{
    /// <summary>
    /// What a second launch asks of the running update manager through IPC remoting.
    /// </summary>
    public interface ISingleUpdateManager
    {
        void ShowUserInterface();

        void StartUpdate();
    }
}
