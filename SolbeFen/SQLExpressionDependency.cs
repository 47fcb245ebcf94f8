#pragma warning disable 1591
namespace SolbeFen
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Microsoft.Data.Schema.ScriptDom.Sql;

	/// <summary>
	/// class to capture the target literal alogn with literals it depends on
	/// e.g. set @a = @b+@c,@a - target, @b and @c expressions dependents
	/// </summary>
	public class SQLExpressionDependency
	{
		#region Private Member Data
		private Literal _variable;
		private List<Literal> _dependencies;
		#endregion

		#region Constructors

		/// <summary>
		/// Starts with an empty Literal rather than null so Variable can be read before it is set.
		/// </summary>
		public SQLExpressionDependency()
		{
			this._variable = new Literal();
			this._dependencies = new List<Literal>();
		}

		public SQLExpressionDependency(Literal variable)
		{
			this._variable = variable;
			this._dependencies = new List<Literal>();
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// gets - sets Literal _variable
		/// </summary>
		public Literal Variable
		{
			get { return _variable; }
			set { _variable = value; }
		}

		/// <summary>
		/// gets List of Dependencies
		/// </summary>		
		public ReadOnlyCollection<Literal> Dependencies
		{
			get { return _dependencies.AsReadOnly(); }
		}

		#endregion

		#region Public Methods

		public void addDependency(Literal variable)
		{
			this._dependencies.Add(variable);
		}

		public void addDependencies(List<Literal> variables)
		{
			this._dependencies.AddRange(variables);
		}

		#endregion
	}
}
#pragma warning restore 1591
