/*
 * Lets hashed collections treat Literal nodes as equal when they span the same tokens. A null
 * matches only null, and hashing on the first token index stays consistent with that equality.
 */
#pragma warning disable 1591
namespace SolbeFen
{
	using System;
	using System.Collections.Generic;
	using Microsoft.Data.Schema.ScriptDom.Sql;

	internal class SqlLiteralComparer : IEqualityComparer<Literal>
	{
		public bool Equals(Literal x, Literal y)
		{
			if (object.ReferenceEquals(x, y))
				return true;
			if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null))
				return false;
			return SqlComparisonUtils.Equals(x, y);
		}
		public int GetHashCode(Literal sql)
		{
			if (object.ReferenceEquals(sql, null))
				return 0;
			return sql.FirstTokenIndex;
		}
	}
}
#pragma warning restore 1591
