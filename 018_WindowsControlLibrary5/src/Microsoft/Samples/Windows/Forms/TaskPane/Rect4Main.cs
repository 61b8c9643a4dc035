/*
 * Lazily creates one ResourceManager over the "WindowsControlLibrary6.Resource1" resources of this
 * assembly. The localisable attributes, the designer and Rect4 all share it.
 */
namespace Microsoft.Samples.Windows.Forms.TaskPane
{
    using System.Runtime.CompilerServices;
    using WindowsControlLibrary6;

    class Rect4Main
    {
        private static System.Resources.ResourceManager s_resourceManager = null;

        public static System.Resources.ResourceManager GetResourceManager()
        {
            if (s_resourceManager == null)
            {
                s_resourceManager = new System.Resources.ResourceManager("WindowsControlLibrary6.Resource1", typeof(Rect4Main).Assembly);
            }
            return s_resourceManager;
        }
    }
}
