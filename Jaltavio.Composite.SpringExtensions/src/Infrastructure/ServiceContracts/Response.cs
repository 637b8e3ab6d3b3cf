using System.Runtime.Serialization;

namespace Jaltavio.Norvabex.Infrastructure.ServiceContracts.Responses
{
    /// <summary>
    /// Base of every service response; modules' subtypes are registered with KnownTypeProvider.
    /// </summary>
    [DataContract]
    public abstract class Response
    {
    }
}
