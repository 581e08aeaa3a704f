/*
 * An empty sealed Laptop subtype whose runtime type name is Acer.
 */
using System.Windows;

namespace IntegratedDemo
{
    public sealed class Acer : Laptop 
    {

    }
}
