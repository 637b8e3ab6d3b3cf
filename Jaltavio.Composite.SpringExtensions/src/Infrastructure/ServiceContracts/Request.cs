using System.Runtime.Serialization;

namespace Jaltavio.Norvabex.Infrastructure.ServiceContracts.Requests
{
    /// <summary>
    /// Base of every service request; modules' subtypes are registered with KnownTypeProvider.
    /// </summary>
    [DataContract]
    public abstract class Request
    {
    }
}
