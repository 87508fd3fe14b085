// Replacement for UniLinq (Unity's LINQ port): the query operators that src's `using UniLinq;` files call, handed on to System.Linq.
using System;
using System.Collections.Generic;
using L = System.Linq.Enumerable;

namespace UniLinq
{
	public static class Enumerable
	{
		public static bool Any<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.Any(source, predicate); }
		public static bool Contains<T>(this IEnumerable<T> source, T value) { return L.Contains(source, value); }
		public static int Count<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.Count(source, predicate); }
		public static IEnumerable<T> Distinct<T>(this IEnumerable<T> source) { return L.Distinct(source); }
		public static T FirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.FirstOrDefault(source, predicate); }
		public static T Last<T>(this IEnumerable<T> source) { return L.Last(source); }
		public static T LastOrDefault<T>(this IEnumerable<T> source) { return L.LastOrDefault(source); }
		public static R Max<T, R>(this IEnumerable<T> source, Func<T, R> selector) { return L.Max(source, selector); }
		public static R Min<T, R>(this IEnumerable<T> source, Func<T, R> selector) { return L.Min(source, selector); }
		public static System.Linq.IOrderedEnumerable<T> OrderBy<T, K>(this IEnumerable<T> source, Func<T, K> key) { return L.OrderBy(source, key); }
		public static System.Linq.IOrderedEnumerable<T> OrderByDescending<T, K>(this IEnumerable<T> source, Func<T, K> key) { return L.OrderByDescending(source, key); }
		public static IEnumerable<R> Select<T, R>(this IEnumerable<T> source, Func<T, R> selector) { return L.Select(source, selector); }
		public static IEnumerable<R> SelectMany<T, R>(this IEnumerable<T> source, Func<T, IEnumerable<R>> selector) { return L.SelectMany(source, selector); }
		public static IEnumerable<T> Skip<T>(this IEnumerable<T> source, int count) { return L.Skip(source, count); }
		public static int Sum<T>(this IEnumerable<T> source, Func<T, int> selector) { return L.Sum(source, selector); }
		public static IEnumerable<T> Take<T>(this IEnumerable<T> source, int count) { return L.Take(source, count); }
		public static T[] ToArray<T>(this IEnumerable<T> source) { return L.ToArray(source); }
		public static List<T> ToList<T>(this IEnumerable<T> source) { return L.ToList(source); }
		public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.Where(source, predicate); }
	}
}
