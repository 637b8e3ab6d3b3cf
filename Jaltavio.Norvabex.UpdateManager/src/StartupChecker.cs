/*
 * Remote object that the first instance exposes so later launches can call into it. Each call
 * takes the first open form, and only if it is a Form1 does it marshal the matching action onto
 * that form's UI thread with Invoke.
 */
using System;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Windows.Forms;
using Jaltavio.Norvabex.UpdateManagerInterfaces;

namespace Jaltavio.Norvabex.UpdateManager
{
    public class StartupChecker : MarshalByRefObject, ISingleUpdateManager
    {
        #region ISingleUpdateManager Members

        public void ShowUserInterface()
        {
            // Show ourselfs
            Form1 f = Application.OpenForms[0] as Form1;
            
            // Invoke is used because remoting calls arrive on a thread other than the form's.
            if(f != null)
                f.Invoke(f.SingleInstanceShow);
        }

        public void StartUpdate()
        {
            // Show ourselfs
            Form1 f = Application.OpenForms[0] as Form1;

            if (f != null)
            {
                f.Invoke(f.SingleInstanceStartUpdate);
            }
        }

        #endregion ISingleUpdateManager Members
    }
}
