/*
 * Defines the Laptop base class that XAML builds into a tree of devices, with concrete laptop
 * types derived from it. The shared list comes from the application resource "Laptops". Each
 * laptop reports its own runtime type name as its kind.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;

namespace IntegratedDemo
{
    public class ObjectCollection : Collection<object> { }

    /// <summary>
    /// ContentProperty makes child elements written inside a laptop in XAML go into Items.
    /// </summary>
    [ContentProperty("Items")]
    public abstract class Laptop
    {
        public static IEnumerable<Laptop> Laptops
        {
            get 
            {
                // If the resource is missing or is not an object sequence, the list is empty. Cast
                // is lazy, so an element that is not a Laptop throws only when enumerated.
                var forms = Application.Current.Resources["Laptops"] as IEnumerable<object>;
                if (forms == null) return Enumerable.Empty<Laptop>();
                return forms.Cast<Laptop>();
            }
        }

        public string LaptopType
        {
            // Uses the runtime type, so a Dell instance reports "Dell".
            get { return GetType().Name; }
        }

        public string Model
        {
            get;
            set;
        }

        public Collection<Laptop> Items { get; private set; }

        protected Laptop()
        {
            Items = new Collection<Laptop>();
        }

        public override string ToString()
        {
            // A model "X1" on an Acer gives "X1: Acer".
            return string.Format(CultureInfo.InvariantCulture, "{0}: {1}",
                Model, LaptopType);
        }
    }

    public sealed class Asus : Laptop 
    {

    }
}
