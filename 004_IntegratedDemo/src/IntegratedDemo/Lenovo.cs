/*
 * Declares a sealed Laptop subtype that adds no members of its own.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media.Animation;


namespace IntegratedDemo
{
    public sealed class Lenovo : Laptop
    {
        public Lenovo()
        {
        }
    }
}
