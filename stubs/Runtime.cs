// Stand-in for the VSTO 2005 runtime's contracts (Microsoft.VisualStudio.Tools.Applications.Runtime):
// only the members that the add-in and the Outlook stand-in call.
using System;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    /// <summary>
    /// Marks the class that the host creates and starts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        private int _index;

        public StartupObjectAttribute(int index)
        {
            _index = index;
        }

        public int Index
        {
            get { return _index; }
        }
    }

    /// <summary>
    /// The steps the host calls, in this order, then OnShutdown when it closes.
    /// </summary>
    public interface IStartup
    {
        void Initialize();
        void FinishInitialization();
        void InitializeDataBindings();
        void OnShutdown();
    }

    public interface IRuntimeServiceProvider
    {
        object GetService(Type serviceType);
    }

    public interface IHostItemProvider
    {
        object GetHostObject(Type primaryType, string primaryCookie);
    }

    public interface ICachedDataProvider
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        void StartCaching(object hostItem, string memberName);
        void StopCaching(object hostItem, string memberName);
        bool IsCached(object hostItem, string memberName);
        bool NeedsFill(object hostItem, string memberName);
    }
}
