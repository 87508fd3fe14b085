/*
 * Declares an internal two-way sort direction, with Ascending at zero.
 */
namespace UniLinq
{
    internal enum SortDirection
    {
        Ascending = 0,
        Descending = 1
    }
}
