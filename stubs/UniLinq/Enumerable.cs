// Replacement for UniLinq (Unity's LINQ port): the query operators that src's `using UniLinq;` files call, handed on to System.Linq.
using System;
using System.Collections.Generic;

namespace UniLinq
{
	/// <summary>
	/// This stub offers only the operators listed here. UniLinq, like System.Linq, has many more,
	/// such as First, GroupBy and ThenBy.
	/// </summary>
	public static class Enumerable
	{
		public static bool Any<T>(this IEnumerable<T> source) { return System.Linq.Enumerable.Any(source); }
		public static bool Any<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return System.Linq.Enumerable.Any(source, predicate); }
		public static bool Contains<T>(this IEnumerable<T> source, T value) { return System.Linq.Enumerable.Contains(source, value); }
		public static int Count<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return System.Linq.Enumerable.Count(source, predicate); }
		public static IEnumerable<T> Distinct<T>(this IEnumerable<T> source) { return System.Linq.Enumerable.Distinct(source); }
		public static T FirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return System.Linq.Enumerable.FirstOrDefault(source, predicate); }
		public static T Last<T>(this IEnumerable<T> source) { return System.Linq.Enumerable.Last(source); }
		public static T LastOrDefault<T>(this IEnumerable<T> source) { return System.Linq.Enumerable.LastOrDefault(source); }
		public static R Max<T, R>(this IEnumerable<T> source, Func<T, R> selector) { return System.Linq.Enumerable.Max(source, selector); }
		public static R Min<T, R>(this IEnumerable<T> source, Func<T, R> selector) { return System.Linq.Enumerable.Min(source, selector); }
		/// <summary>
		/// This stub returns System.Linq's IOrderedEnumerable, while UniLinq returns its own. A
		/// ThenBy after this call therefore binds only through System.Linq.
		/// </summary>
		public static System.Linq.IOrderedEnumerable<T> OrderBy<T, K>(this IEnumerable<T> source, Func<T, K> key) { return System.Linq.Enumerable.OrderBy(source, key); }
		public static System.Linq.IOrderedEnumerable<T> OrderByDescending<T, K>(this IEnumerable<T> source, Func<T, K> key) { return System.Linq.Enumerable.OrderByDescending(source, key); }
		public static IEnumerable<R> Select<T, R>(this IEnumerable<T> source, Func<T, R> selector) { return System.Linq.Enumerable.Select(source, selector); }
		public static IEnumerable<R> SelectMany<T, R>(this IEnumerable<T> source, Func<T, IEnumerable<R>> selector) { return System.Linq.Enumerable.SelectMany(source, selector); }
		public static IEnumerable<T> Skip<T>(this IEnumerable<T> source, int count) { return System.Linq.Enumerable.Skip(source, count); }
		public static int Sum<T>(this IEnumerable<T> source, Func<T, int> selector) { return System.Linq.Enumerable.Sum(source, selector); }
		public static IEnumerable<T> Take<T>(this IEnumerable<T> source, int count) { return System.Linq.Enumerable.Take(source, count); }
		public static T[] ToArray<T>(this IEnumerable<T> source) { return System.Linq.Enumerable.ToArray(source); }
		public static List<T> ToList<T>(this IEnumerable<T> source) { return System.Linq.Enumerable.ToList(source); }
		public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return System.Linq.Enumerable.Where(source, predicate); }
	}
}
