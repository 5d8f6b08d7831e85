// Stand-in for Prism's IPlatformInitializer: the platform head's registrations.
using Prism.Ioc;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}
