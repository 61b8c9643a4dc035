/*
 * Defines a description attribute whose text comes from the shared resource table, looked up by
 * the given key when the attribute is constructed.
 */
namespace Localizablemente
{
    using Microsoft.Samples.Windows.Forms.TaskPane;
    using System.ComponentModel;

    public class LocalisableDescriptionAttribute : DescriptionAttribute
    {
        public LocalisableDescriptionAttribute(string in_key)
            : base(Rect4Main.GetResourceManager().GetString(in_key))
        {
        }
    }
}
