// Stand-in for the Silverlight runtime: ComboBox, a selector whose items (ComboBoxItem containers) stand in its
// items panel; a click on one selects it. Nothing drops down: no list is drawn apart from the box.
namespace System.Windows.Controls
{
    public class ComboBoxItem : ListBoxItem { }

    public class ComboBox : Primitives.Selector
    {
        protected override DependencyObject GetContainerForItemOverride() { return new ComboBoxItem(); }
        protected override bool IsItemItsOwnContainerOverride(object item) { return item is ComboBoxItem; }
    }
}
