/*
 * Joins filters with AND (zero) or OR (one).
 */
using System.Windows;

namespace RalleLio.Silverlight.Controls
{
    public enum FilterOperator
    {
        AND = 0x0,
        OR = 0x1,
    }
}
