/*
 * Tests each SQL analysis rule by running it, by its id, over a small T-SQL script and comparing
 * the reported (line, column) positions, which are 1-based. Report writes the script to a
 * temporary file, builds the model from it, runs only the matching rules and fails on any error
 * output. Some tests call SqlRuleUtils helpers directly. Tests run one at a time, since one of
 * them rewrites the settings file beside the rules assembly and restores it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Schema.ModelBuilder;
using Microsoft.Data.Schema.Sql.StaticCodeAnalysis;
using Microsoft.Data.Schema.StaticCodeAnalysis;
using SolbeFen;
using Xunit;

// The rules keep static state (SqlComparer.Comparer, ELNENORSettings).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
    /// <summary>
    /// Writes the script to a file, loads it and runs the rule of the given id, as the host does;
    /// returns the (line, column) of each problem. A rule that throws, which the runner reports on
    /// the error stream, fails the test.
    /// </summary>
    private static List<(int, int)> Report(string sql, string ruleId)
    {
        // A GUID name keeps each run's script file distinct from any other file in the temp
        // folder.
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sql");
        File.WriteAllText(file, sql);
        // Error output is redirected into a buffer so that anything the runner writes there can
        // fail the test; the original writer is kept for restoring.
        TextWriter error = Console.Error;
        StringWriter failures = new StringWriter();
        Console.SetError(failures);
        try
        {
            // Both rule assemblies are searched, and only rules whose DataRuleAttribute id matches
            // are kept, so a test sees one rule's problems alone.
            IEnumerable<StaticCodeAnalysisRule> rules = SqlRuleRunner
                .FindRules(typeof(AvoidUnusedVariablesRule).Assembly, typeof(Neznayka.EnforcePrimaryKeyRule).Assembly)
                .Where(rule => rule.GetType().GetCustomAttribute<DataRuleAttribute>().Id == ruleId);
            List<(int, int)> problems = SqlRuleRunner.Run(SqlModelBuilder.Load(file), rules)
                .Select(problem => (problem.StartLine, problem.StartColumn))
                .ToList();
            // Checked before returning, so positions are only handed back when nothing reached the
            // error stream.
            Assert.Equal(string.Empty, failures.ToString());
            return problems;
        }
        finally
        {
            // Runs even when loading, running or the assertion throws, so later tests write to the
            // real error stream and no script file is left behind.
            Console.SetError(error);
            File.Delete(file);
        }
    }

    private static string Procedure(string body)
    {
        return "CREATE PROCEDURE dbo.P\nAS\nBEGIN\n" + body + "\nEND\n";
    }

    [Fact]
    public void AvoidUnusedVariables_ReportsAVariableNeverUsed()
    {
        string sql = Procedure("    DECLARE @used int, @unused int;\n    SELECT @used;");
        Assert.Equal(new[] { (4, 24) }, Report(sql, "ELNENOR001"));
    }

    [Fact]
    public void AvoidUnusedVariables_DoesNotCountANamedExecArgumentAsAUse()
    {
        string sql = Procedure("    DECLARE @p int;\n    EXEC dbo.Q @p = 1;");
        // "@p = 1" names a parameter of dbo.Q, so the local @p is still unused and reported at its
        // declaration.
        Assert.Equal(new[] { (4, 13) }, Report(sql, "ELNENOR001"));
    }

    [Fact]
    public void AvoidUnusedTableVariable_ReportsATableVariableNeverUsed()
    {
        string sql = Procedure("    DECLARE @kept TABLE (id int);\n    DECLARE @dropped TABLE (id int);\n    INSERT @kept VALUES (1);");
        Assert.Equal(new[] { (5, 13) }, Report(sql, "ELNENOR004"));
    }

    [Fact]
    public void AvoidUnusedParameter_ReportsAParameterNeverUsed()
    {
        string sql = "CREATE PROCEDURE dbo.P @used int, @unused int\nAS\n    SELECT @used;\n";
        // @unused starts at column 35 of the header line.
        Assert.Equal(new[] { (1, 35) }, Report(sql, "ELNENOR005"));
    }

    [Fact]
    public void AvoidUnusedParameter_LeavesAClrWrappersParametersAlone()
    {
        string sql = "CREATE PROCEDURE dbo.Wrapper @value int\nAS EXTERNAL NAME Library.Procedures.Wrapper\n";
        // A procedure with EXTERNAL NAME has no T-SQL body, so none of its parameters are
        // reported.
        Assert.Empty(Report(sql, "ELNENOR005"));
    }

    [Fact]
    public void VariableNameLength_ReportsANameNotLongerThanTheMinimum()
    {
        string sql = Procedure("    DECLARE @ab int, @abcd int;\n    SELECT @ab, @abcd;");
        // With the default settings @ab is reported and @abcd is not.
        Assert.Equal(new[] { (4, 13) }, Report(sql, "ELNENOR006"));
    }

    [Fact]
    public void VariableNameLength_HonoursTheExcludedTypesAndTheTableSwitchOfTheSettingsFile()
    {
        string sql = Procedure("    DECLARE @c CURSOR, @ab int;\n    DECLARE @t TABLE (id int);");
        // By default @c of type CURSOR is exempt, while @ab (4, 24) and the table variable @t (5,
        // 13) are reported.
        Assert.Equal(new[] { (4, 24), (5, 13) }, Report(sql, "ELNENOR006"));

        // The settings file is looked for next to the ELNENORSettings assembly; its text is saved
        // so the finally block can put it back.
        string settings = Path.Combine(Path.GetDirectoryName(typeof(ELNENORSettings).Assembly.Location), "ELNENORSettings.ini");
        string original = File.ReadAllText(settings);
        try
        {
            // The excluded list now holds INT and table in mixed case and no longer CURSOR, so @ab
            // and @t are skipped and @c at (4, 13) is reported.
            File.WriteAllText(settings, "[ELNENOR]\nMinimumVariableNameLength = 3\nExcludedVariableTypesForNameLengthRule = INT, table\n");
            Assert.Equal(new[] { (4, 13) }, Report(sql, "ELNENOR006"));
        }
        finally
        {
            // Restored even if the assertion fails, so later tests see the original settings.
            File.WriteAllText(settings, original);
        }
    }

    [Fact]
    public void VariableNameProximity_ReportsNamesOneEditApart()
    {
        string sql = Procedure("    DECLARE @total int, @totals int, @other int;\n    SELECT @total, @totals, @other;");
        // @total and @totals differ by one added letter, so both are reported; @other is far from
        // either.
        Assert.Equal(new[] { (4, 13), (4, 25) }, Report(sql, "ELNENOR008"));
    }

    [Fact]
    public void VariableNameProximity_ReportsNamesThatDifferOnlyInCase()
    {
        string sql = Procedure("    DECLARE @ab int, @AB int;\n    SELECT @ab;");
        Assert.Equal(new[] { (4, 13), (4, 22) }, Report(sql, "ELNENOR008"));
    }

    [Fact]
    public void AvoidWriteOnlyVariables_ReportsAVariableAssignedButNeverRead()
    {
        string sql = Procedure("    DECLARE @written int, @read int;\n    SET @written = 1;\n    SET @read = 2;\n    SELECT @read;");
        // @written is assigned but never read; @read is read by the SELECT.
        Assert.Equal(new[] { (4, 13) }, Report(sql, "DM0003"));

        // SET @c = CURSOR FOR ... has no expression.
        sql = Procedure("    DECLARE @cursor CURSOR;\n    SET @cursor = CURSOR FOR SELECT 1;");
        // The cursor variable is assigned through SET ... CURSOR FOR, and it is still reported.
        Assert.Equal(new[] { (4, 13) }, Report(sql, "DM0003"));
    }

    [Fact]
    public void AvoidWriteOnlyVariables_FlagsOnTheNextPassAVariableReadOnlyByAWriteOnlyOne()
    {
        string sql = Procedure("    DECLARE @source int, @target int;\n    SET @source = 1;\n    SET @target = @source;");
        // Order matters: @target (4, 26) is found first, and @source (4, 13) follows because its
        // only reader is write-only.
        Assert.Equal(new[] { (4, 26), (4, 13) }, Report(sql, "DM0003"));
    }

    [Fact]
    public void AvoidWriteOnlyVariables_DoesNotCountASelfReferenceAsARead()
    {
        string sql = Procedure("    DECLARE @counter int;\n    SET @counter = 0;\n    SET @counter = @counter + 1;");
        // Reading @counter only to assign @counter does not make it read.
        Assert.Equal(new[] { (4, 13) }, Report(sql, "DM0003"));
    }

    [Fact]
    public void EnforcePrimaryKey_ReportsATableWithoutPrimaryKey()
    {
        string sql = "CREATE TABLE dbo.Keyed (Id int CONSTRAINT PK_Keyed PRIMARY KEY)\nGO\nCREATE TABLE dbo.Heap (Id int)\n";
        Assert.Equal(new[] { (3, 1) }, Report(sql, "DM0011"));
    }

    [Fact]
    public void EnforceClusteredIndex_TakesAPrimaryKeyAsClusteredUnlessNonclustered()
    {
        string sql =
            "CREATE TABLE dbo.A (Id int CONSTRAINT PK_A PRIMARY KEY)\nGO\n" +
            "CREATE TABLE dbo.B (Id int CONSTRAINT PK_B PRIMARY KEY NONCLUSTERED)\nGO\n" +
            "CREATE TABLE dbo.C (Id int CONSTRAINT PK_C PRIMARY KEY NONCLUSTERED)\nGO\n" +
            "CREATE CLUSTERED INDEX IX_C ON dbo.C (Id)\nGO\n" +
            "CREATE TABLE dbo.D (Id int, CONSTRAINT UQ_D UNIQUE CLUSTERED (Id))\n";
        // Only dbo.B is reported: A's primary key is clustered by default, C gets a separate
        // clustered index and D has a clustered unique constraint.
        Assert.Equal(new[] { (3, 1) }, Report(sql, "DM0012"));
    }

    [Fact]
    public void CheckUniqueIndexHasNoNullColumns_ReportsANullableColumnOfAUniqueIndex()
    {
        string sql =
            "CREATE TABLE dbo.T (Id int NOT NULL, Code int NULL, Other int NULL)\nGO\n" +
            "CREATE UNIQUE INDEX IX_T ON dbo.T (Id, Code)\nGO\n" +
            "CREATE INDEX IX_Other ON dbo.T (Other)\n";
        Assert.Equal(new[] { (3, 40) }, Report(sql, "DM0017"));
    }

    [Fact]
    public void CheckUniqueConstraintHasNoNullColumns_ReportsANullableColumnOfAUniqueConstraint()
    {
        string sql = "CREATE TABLE dbo.T (Id int CONSTRAINT PK_T PRIMARY KEY, Code int NOT NULL, Other int,\n    CONSTRAINT UQ_T UNIQUE (Id, Code, Other))\n";
        // Other has no nullability clause, so it is taken as nullable and reported at column 39;
        // Id is the primary key and Code is NOT NULL.
        Assert.Equal(new[] { (2, 39) }, Report(sql, "DM0018"));
    }

    [Fact]
    public void EnforceNamedConstraint_ReportsAConstraintWithoutName()
    {
        string sql = "CREATE TABLE dbo.T (Id int CONSTRAINT PK_T PRIMARY KEY,\n    Code int CHECK (Code > 0))\n";
        Assert.Equal(new[] { (2, 14) }, Report(sql, "DM0022"));
    }

    [Fact]
    public void EnforceNamedConstraint_ExemptsTempTablesTableVariablesAndFunctionReturnTables()
    {
        string sql =
            Procedure("    CREATE TABLE #t (Id int PRIMARY KEY);\n    DECLARE @t TABLE (Id int UNIQUE);\n    SELECT * FROM #t, @t;") +
            "GO\nCREATE FUNCTION dbo.F() RETURNS @r TABLE (Id int PRIMARY KEY)\nAS\nBEGIN\n    RETURN\nEND\n";
        Assert.Empty(Report(sql, "DM0022"));
    }

    [Fact]
    public void ComputeLineColumn_CountsCrLfAsOneBreakAndRefusesARangePastTheText()
    {
        int startLine, startColumn, endLine, endColumn;
        Assert.True(SqlRuleUtils.ComputeLineColumn("ab\r\ncd\ne", 4, 4, out startLine, out startColumn, out endLine, out endColumn));
        Assert.Equal((1, 0, 2, 1), (startLine, startColumn, endLine, endColumn));
        // Offset 1 plus length 2 passes the end of the two-character text, so the call returns
        // false.
        Assert.False(SqlRuleUtils.ComputeLineColumn("ab", 1, 2, out startLine, out startColumn, out endLine, out endColumn));
    }

    [Fact]
    public void GetNormalisedName_TakesOffOnePairOfBracketsOrQuotes()
    {
        Assert.Equal("dbo", SqlRuleUtils.GetNormalisedName("[dbo]"));
        Assert.Equal("x", SqlRuleUtils.GetNormalisedName("\"x\""));
        // Only the first and last characters are taken off, not each bracketed part.
        Assert.Equal("dbo].[x", SqlRuleUtils.GetNormalisedName("[dbo].[x]"));
        // A name without brackets or quotes comes back unchanged.
        Assert.Equal("dbo", SqlRuleUtils.GetNormalisedName("dbo"));
    }
}
