// Stand-in for an Entity Framework 6 provider for PostgreSQL: turns EF's command trees into
// PostgreSQL text. Every relational node becomes a sub-select whose columns are named C1, C2, ...
// and a variable of EF's tree names the alias of the sub-select it is bound to. Values always go
// as parameters.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using Npgsql;

namespace PostgreSqlEntityFramework
{
    internal sealed class SqlGenerator
    {
        // The columns of a relational node: the path of a member in its element type (Extent1.user_id)
        // and the column that holds it.
        private sealed class Rel
        {
            public string Sql;
            public List<KeyValuePair<string, string>> Cols = new List<KeyValuePair<string, string>>();
        }

        private sealed class Scope
        {
            public string Alias;
            public List<KeyValuePair<string, string>> Cols;
        }

        private readonly NpgsqlCommand command;
        private readonly Dictionary<string, Scope> scopes = new Dictionary<string, Scope>();
        private int aliases, columns;

        public SqlGenerator(NpgsqlCommand command)
        {
            this.command = command;
        }

        public void Generate(DbCommandTree tree)
        {
            foreach (KeyValuePair<string, TypeUsage> p in tree.Parameters)
                command.Parameters.Add(new NpgsqlParameter(p.Key, DbTypeOf(p.Value)));
            if (tree is DbQueryCommandTree query)
                command.CommandText = Relation(query.Query).Sql;
            else if (tree is DbInsertCommandTree insert)
            {
                BindTarget(insert.Target);
                command.CommandText = "INSERT INTO " + Table(insert.Target.Expression) +
                    " (" + string.Join(", ", insert.SetClauses.Cast<DbSetClause>().Select(c => Q(((DbPropertyExpression)c.Property).Property.Name))) +
                    ") VALUES (" + string.Join(", ", insert.SetClauses.Cast<DbSetClause>().Select(c => Scalar(c.Value))) + ")" + Returning(insert.Returning);
            }
            else if (tree is DbUpdateCommandTree update)
            {
                BindTarget(update.Target);
                command.CommandText = "UPDATE " + Table(update.Target.Expression) +
                    " SET " + string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(c => Q(((DbPropertyExpression)c.Property).Property.Name) + " = " + Scalar(c.Value))) +
                    " WHERE " + Scalar(update.Predicate) + Returning(update.Returning);
            }
            else if (tree is DbDeleteCommandTree delete)
            {
                BindTarget(delete.Target);
                command.CommandText = "DELETE FROM " + Table(delete.Target.Expression) + " WHERE " + Scalar(delete.Predicate);
            }
            else
                throw new NotSupportedException(tree.CommandTreeKind.ToString());
        }

        // DML names the target's columns without an alias.
        private void BindTarget(DbExpressionBinding target)
        {
            scopes[target.VariableName] = new Scope
            {
                Alias = null,
                Cols = ((EntitySetBase)((DbScanExpression)target.Expression).Target).ElementType.Members.Select(m => new KeyValuePair<string, string>(m.Name, m.Name)).ToList()
            };
        }

        private string Returning(DbExpression returning)
        {
            if (returning == null)
                return string.Empty;
            DbNewInstanceExpression row = (DbNewInstanceExpression)returning;
            RowType type = (RowType)row.ResultType.EdmType;
            return " RETURNING " + string.Join(", ", row.Arguments.Select((a, i) => Scalar(a) + " AS " + Q(type.Properties[i].Name)));
        }

        private static string Table(DbExpression scan)
        {
            EntitySetBase set = ((DbScanExpression)scan).Target;
            return Q(set.Schema ?? "public") + "." + Q(set.Table ?? set.Name);
        }

        private Rel Relation(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    {
                        Rel rel = new Rel();
                        foreach (EdmMember m in ((DbScanExpression)e).Target.ElementType.Members)
                            rel.Cols.Add(new KeyValuePair<string, string>(m.Name, m.Name));
                        rel.Sql = "SELECT " + string.Join(", ", rel.Cols.Select(c => Q(c.Value))) + " FROM " + Table(e);
                        return rel;
                    }
                case DbExpressionKind.Filter:
                    {
                        DbFilterExpression f = (DbFilterExpression)e;
                        Scope input = Bind(f.Input.VariableName, f.Input.Expression, out string from);
                        return new Rel { Sql = "SELECT * FROM " + from + " WHERE " + Scalar(f.Predicate), Cols = input.Cols };
                    }
                case DbExpressionKind.Project:
                    {
                        DbProjectExpression p = (DbProjectExpression)e;
                        Bind(p.Input.VariableName, p.Input.Expression, out string from);
                        Rel rel = new Rel();
                        List<string> items = new List<string>();
                        Project(string.Empty, p.Projection, items, rel.Cols);
                        rel.Sql = "SELECT " + string.Join(", ", items) + " FROM " + from;
                        return rel;
                    }
                case DbExpressionKind.Sort:
                    {
                        DbSortExpression s = (DbSortExpression)e;
                        Scope input = Bind(s.Input.VariableName, s.Input.Expression, out string from);
                        return new Rel { Sql = "SELECT * FROM " + from + OrderBy(s.SortOrder), Cols = input.Cols };
                    }
                case DbExpressionKind.Limit:
                    {
                        DbLimitExpression l = (DbLimitExpression)e;
                        Rel input = Relation(l.Argument);
                        return new Rel { Sql = "SELECT * FROM (" + input.Sql + ") AS " + NewAlias() + " LIMIT " + Scalar(l.Limit), Cols = input.Cols };
                    }
                case DbExpressionKind.InnerJoin:
                case DbExpressionKind.LeftOuterJoin:
                    {
                        DbJoinExpression j = (DbJoinExpression)e;
                        Rel rel = new Rel();
                        List<string> items = new List<string>();
                        string left = JoinInput(j.Left, items, rel.Cols);
                        string right = JoinInput(j.Right, items, rel.Cols);
                        string kind = e.ExpressionKind == DbExpressionKind.InnerJoin ? " INNER JOIN " : " LEFT OUTER JOIN ";
                        rel.Sql = "SELECT " + string.Join(", ", items) + " FROM " + left + kind + right + " ON " + Scalar(j.JoinCondition);
                        return rel;
                    }
                case DbExpressionKind.GroupBy:
                    {
                        DbGroupByExpression g = (DbGroupByExpression)e;
                        Scope input = Bind(g.Input.VariableName, g.Input.Expression, out string from);
                        scopes[g.Input.GroupVariableName] = input;
                        RowType row = (RowType)((CollectionType)g.ResultType.EdmType).TypeUsage.EdmType;
                        Rel rel = new Rel();
                        List<string> keys = g.Keys.Select(Scalar).ToList();
                        List<string> items = keys.Concat(g.Aggregates.Select(Aggregate)).ToList();
                        for (int i = 0; i < items.Count; i++)
                            items[i] = Column(items[i], row.Properties[i].Name, rel.Cols);
                        rel.Sql = "SELECT " + string.Join(", ", items) + " FROM " + from + (keys.Count > 0 ? " GROUP BY " + string.Join(", ", keys) : string.Empty);
                        return rel;
                    }
                default:
                    // Only scans, filters, projections, sorts, limits, inner and left outer joins
                    // and grouping become SQL. Any other relational node, such as Skip, Distinct,
                    // a union, a cross join or a full outer join, throws NotSupportedException
                    // here, whereas the Npgsql EF6 provider translates them.
                    throw new NotSupportedException("PostgreSQL stand-in: " + e.ExpressionKind);
            }
        }

        private Scope Bind(string variable, DbExpression input, out string from)
        {
            Rel rel = Relation(input);
            Scope scope = new Scope { Alias = NewAlias(), Cols = rel.Cols };
            scopes[variable] = scope;
            from = "(" + rel.Sql + ") AS " + scope.Alias;
            return scope;
        }

        private string JoinInput(DbExpressionBinding input, List<string> items, List<KeyValuePair<string, string>> cols)
        {
            Scope scope = Bind(input.VariableName, input.Expression, out string from);
            foreach (KeyValuePair<string, string> c in scope.Cols)
                items.Add(Column(scope.Alias + "." + Q(c.Value), Path(input.VariableName, c.Key), cols));
            return from;
        }

        private string NewAlias()
        {
            return "t" + (++aliases);
        }

        private string Column(string sql, string path, List<KeyValuePair<string, string>> cols)
        {
            string name = "C" + (++columns);
            cols.Add(new KeyValuePair<string, string>(path, name));
            return sql + " AS " + Q(name);
        }

        private static string Path(string prefix, string name)
        {
            return prefix.Length == 0 ? name : name.Length == 0 ? prefix : prefix + "." + name;
        }

        // Adds the columns of a projected value: a row or entity gives one column a member.
        private void Project(string path, DbExpression e, List<string> items, List<KeyValuePair<string, string>> cols)
        {
            if (e is DbNewInstanceExpression n && n.ResultType.EdmType is StructuralType type)
            {
                for (int i = 0; i < n.Arguments.Count; i++)
                    Project(Path(path, type.Members[i].Name), n.Arguments[i], items, cols);
            }
            else if (e.ResultType.EdmType is StructuralType)
            {
                Scope scope = Resolve(e, out string prefix);
                foreach (KeyValuePair<string, string> c in scope.Cols.Where(c => prefix.Length == 0 || c.Key == prefix || c.Key.StartsWith(prefix + ".")))
                    items.Add(Column(Ref(scope, c.Value), Path(path, c.Key.Substring(prefix.Length).TrimStart('.')), cols));
            }
            else
                items.Add(Column(Scalar(e), path, cols));
        }

        // The scope of the variable under a property chain, and the path of the chain in it.
        private Scope Resolve(DbExpression e, out string path)
        {
            path = string.Empty;
            while (e is DbPropertyExpression p)
            {
                path = Path(p.Property.Name, path);
                e = p.Instance;
            }
            return scopes[((DbVariableReferenceExpression)e).VariableName];
        }

        private static string Ref(Scope scope, string column)
        {
            return scope.Alias == null ? Q(column) : scope.Alias + "." + Q(column);
        }

        private string OrderBy(IList<DbSortClause> keys)
        {
            return keys.Count == 0 ? string.Empty : " ORDER BY " + string.Join(", ", keys.Select(k => Scalar(k.Expression) + (k.Ascending ? " ASC" : " DESC")));
        }

        private string Aggregate(DbAggregate a)
        {
            DbFunctionAggregate f = (DbFunctionAggregate)a;
            string name = f.Function.Name;
            string arg = string.Join(", ", a.Arguments.Select(Scalar));
            switch (name)
            {
                case "Count": return "COUNT(" + arg + ")::int4";
                // COUNT is the only aggregate. Sum, Max, Min, Average and the rest throw here,
                // unlike in the Npgsql EF6 provider.
                default: throw new NotSupportedException("PostgreSQL stand-in: aggregate " + name);
            }
        }

        private string Scalar(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Constant:
                    return Parameter(((DbConstantExpression)e).Value, e.ResultType);
                case DbExpressionKind.Null:
                    return "CAST(NULL AS " + TypeName(e.ResultType) + ")";
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.Property:
                case DbExpressionKind.VariableReference:
                    {
                        Scope scope = Resolve(e, out string path);
                        return Ref(scope, scope.Cols.First(c => c.Key == path).Value);
                    }
                case DbExpressionKind.Equals: return Binary(e, " = ");
                case DbExpressionKind.LessThanOrEquals: return Binary(e, " <= ");
                case DbExpressionKind.GreaterThan: return Binary(e, " > ");
                case DbExpressionKind.GreaterThanOrEquals: return Binary(e, " >= ");
                case DbExpressionKind.And: return Binary(e, " AND ");
                case DbExpressionKind.Or: return Binary(e, " OR ");
                case DbExpressionKind.Plus: return Arithmetic(e, " + ");
                case DbExpressionKind.IsNull: return "(" + Scalar(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case DbExpressionKind.Cast: return "CAST(" + Scalar(((DbCastExpression)e).Argument) + " AS " + TypeName(e.ResultType) + ")";
                case DbExpressionKind.Case:
                    {
                        DbCaseExpression c = (DbCaseExpression)e;
                        return "(CASE" + string.Concat(c.When.Select((w, i) => " WHEN " + Scalar(w) + " THEN " + Scalar(c.Then[i]))) + " ELSE " + Scalar(c.Else) + " END)";
                    }
                case DbExpressionKind.Function:
                    {
                        DbFunctionExpression f = (DbFunctionExpression)e;
                        // string.Contains arrives as IndexOf(search, target) > 0, counting from 1.
                        if (f.Function.NamespaceName == "Edm" && f.Function.Name == "IndexOf")
                            return "strpos(" + Scalar(f.Arguments[1]) + ", " + Scalar(f.Arguments[0]) + ")";
                        // Apart from IndexOf, every canonical or store function throws, so LINQ
                        // calls such as ToUpper or Substring fail here. The Npgsql EF6 provider
                        // translates them.
                        throw new NotSupportedException("PostgreSQL stand-in: function " + f.Function.FullName);
                    }
                default:
                    // Scalar kinds not listed above throw, among them NotEquals, LessThan, Minus,
                    // Not, Like and In. The Npgsql EF6 provider renders all of them.
                    throw new NotSupportedException("PostgreSQL stand-in: " + e.ExpressionKind);
            }
        }

        private string Binary(DbExpression e, string op)
        {
            DbBinaryExpression b = (DbBinaryExpression)e;
            return "(" + Scalar(b.Left) + op + Scalar(b.Right) + ")";
        }

        private string Arithmetic(DbExpression e, string op)
        {
            DbArithmeticExpression a = (DbArithmeticExpression)e;
            return "(" + Scalar(a.Arguments[0]) + op + Scalar(a.Arguments[1]) + ")";
        }

        private string Parameter(object value, TypeUsage type)
        {
            string name = "p__c" + command.Parameters.Count;
            command.Parameters.Add(new NpgsqlParameter(name, DbTypeOf(type)) { Value = value ?? DBNull.Value });
            return "@" + name;
        }

        private static string TypeName(TypeUsage type)
        {
            return PostgreSqlProviderManifest.StoreTypeName(((PrimitiveType)type.EdmType).PrimitiveTypeKind);
        }

        private static DbType DbTypeOf(TypeUsage type)
        {
            switch (((PrimitiveType)type.EdmType).PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean: return DbType.Boolean;
                case PrimitiveTypeKind.Int32: return DbType.Int32;
                case PrimitiveTypeKind.Double: return DbType.Double;
                case PrimitiveTypeKind.DateTime: return DbType.DateTime;
                default: return DbType.String;
            }
        }

        private static string Q(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
