/*
 * Holds a list of identifiers and a parallel list of their string values, filled through Add and
 * exposed only as read-only views.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Data.Schema.ScriptDom.Sql;

namespace Neznayka
{
    public class CTEUtil : SQLObjectFragment
    {
        /// <summary>
        /// Both lists hold the same number of entries, and the string at an index is the Value of
        /// the identifier at that index.
        /// </summary>
        private List<Identifier> _ExpressionNames;
        private List<String> _ExpressionNamesAsStrings;

        public CTEUtil()
            : base()
        {
            _ExpressionNames = new List<Identifier>();
            _ExpressionNamesAsStrings = new List<String>();
        }

        public CTEUtil(int FirstTokenIndex, int LastTokenIndex, int StartOffset, int FragmentLength)
            : base(FirstTokenIndex, LastTokenIndex, StartOffset, FragmentLength)
        {
            _ExpressionNames = new List<Identifier>();
            _ExpressionNamesAsStrings = new List<String>();
        }


        /// <summary>
        /// Gets the <see cref="Microsoft.Data.Schema.ScriptDom.Sql.Identifier"/>
        /// collection representing the Expression Names.
        /// </summary>
        /// <value>The expression names collection.</value>
        public ReadOnlyCollection<Identifier> ExpressionNames
        {
            // AsReadOnly wraps the live list, so identifiers added later show through a view
            // returned earlier.
            get { return _ExpressionNames.AsReadOnly(); }
        }

        public ReadOnlyCollection<String> ExpressionNamesAsStrings
        {
            get { return _ExpressionNamesAsStrings.AsReadOnly(); }
        }

        /// <summary>
        /// The null check runs before either list is touched, so a rejected call leaves the two
        /// lists in step.
        /// </summary>
        public void Add(Identifier identifier)
        {
            if (identifier == null)
                throw new ArgumentNullException("identifier");

            _ExpressionNames.Add(identifier);
            _ExpressionNamesAsStrings.Add(identifier.Value);
        }

    }
}
