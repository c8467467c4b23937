// Stand-in for WPF: WPF does not run under Mono, and Mono refuses to load a class whose method
// signature names a type from an assembly it lacks. This assembly, named PresentationFramework,
// holds only the members of System.Windows.Controls.Frame that the library's AutoTracker uses
// (the Navigated event and its arguments), plus Navigate, with which a host app drives the frame;
// it renders nothing.
using System;

namespace System.Windows.Navigation
{
    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(Uri uri, object content)
        {
            Uri = uri;
            Content = content;
        }

        public object Content { get; }

        public Uri Uri { get; }
    }
}

namespace System.Windows.Controls
{
    using System.Windows.Navigation;

    public class Frame
    {
        public event NavigatedEventHandler Navigated;

        /// <summary>
        /// Shows the content and raises Navigated at once (WPF raises it once the content is loaded).
        /// </summary>
        public bool Navigate(object content)
        {
            Navigated?.Invoke(this, new NavigationEventArgs(null, content));
            return true;
        }
    }
}
