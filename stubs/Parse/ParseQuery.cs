// Stand-in for Parse's ParseQuery<T>: the operators the game uses, run over the file's records. Each call returns a new query, as in Parse.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseQuery<T> where T : ParseObject
	{
		readonly string cls;
		List<Func<Dictionary<string, object>, bool>> conds = new List<Func<Dictionary<string, object>, bool>>();
		string order; // sorted on, descending (the only order the game asks for)
		int limit = -1;

		public ParseQuery(string className) { cls = className; }

		ParseQuery<T> With(Action<ParseQuery<T>> change)
		{
			var q = (ParseQuery<T>)MemberwiseClone();
			q.conds = new List<Func<Dictionary<string, object>, bool>>(conds);
			change(q);
			return q;
		}

		ParseQuery<T> Where(Func<Dictionary<string, object>, bool> cond) => With(q => q.conds.Add(cond));

		// A missing key matches "not equal" but never "equal" or a range, as on the server.
		public ParseQuery<T> WhereEqualTo(string key, object value) => Where(r => r.ContainsKey(key) && Compare(r[key], value) == 0);
		public ParseQuery<T> WhereNotEqualTo(string key, object value) => Where(r => !(r.ContainsKey(key) && Compare(r[key], value) == 0));
		public ParseQuery<T> WhereGreaterThanOrEqualTo(string key, object value) => Where(r => r.ContainsKey(key) && Compare(r[key], value) >= 0);
		public ParseQuery<T> WhereLessThanOrEqualTo(string key, object value) => Where(r => r.ContainsKey(key) && Compare(r[key], value) <= 0);
		public ParseQuery<T> OrderByDescending(string key) => With(q => q.order = key);
		public ParseQuery<T> Limit(int count) => With(q => q.limit = count);

		public static ParseQuery<T> Or(params ParseQuery<T>[] queries)
		{
			var q = new ParseQuery<T>(queries[0].cls);
			q.conds.Add(r => queries.Any(x => x.Matches(r)));
			return q;
		}

		bool Matches(Dictionary<string, object> r) => conds.All(c => c(r));

		// Numbers compare by value whatever their type; strings (also the ISO dates) ordinally.
		static int Compare(object a, object b)
		{
			if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
			if (a is string sa && b is string sb) return string.CompareOrdinal(sa, sb);
			if (a is bool || b is bool) return Equals(a, b) ? 0 : 1;
			if (a is IConvertible && b is IConvertible && !(a is string) && !(b is string))
				return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
			return Equals(a, b) ? 0 : 1;
		}

		List<T> Run()
		{
			IEnumerable<Dictionary<string, object>> rs = Db.Load().Records(cls).Where(Matches);
			if (order != null) rs = rs.OrderByDescending(r => Db.Field(r, order), Comparer<object>.Create(Compare));
			if (limit >= 0) rs = rs.Take(limit);
			return rs.Select(r => (T)ParseObject.FromRecord(cls, r)).ToList();
		}

		public Task<IEnumerable<T>> FindAsync() => Task.FromResult<IEnumerable<T>>(Run());

		public Task<T> FirstAsync()
		{
			var found = Limit(1).Run();
			return found.Count > 0 ? Task.FromResult(found[0])
				: Task.FromException<T>(new ParseException(ParseException.ErrorCode.ObjectNotFound, "No results matched the query."));
		}

		public Task<int> CountAsync() => Task.FromResult(Run().Count);
	}
}
