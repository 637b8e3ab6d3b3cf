// ModuleLoader imports this namespace; none of its types are part of this library.
namespace Jaltavio.Norvabex.Infrastructure.View
{
}
