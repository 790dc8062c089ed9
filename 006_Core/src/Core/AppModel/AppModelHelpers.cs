/*
 * Turns lambda member selectors over SQLite-mapped types into column-name strings for building SQL
 * text. Each method takes the lambda body, requires it to be a member access, and uses the
 * ColumnAttribute name when one is set, otherwise the property name. QualifiedOf puts a table name
 * or a caller-given prefix in front, and ColumnNameAs also appends an " AS " alias taken from a
 * second selector. Any other body shape throws InvalidOperationException.
 */
namespace Core.AppModel {
    using System;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Text;
    using SQLite;

    // Work around string literals being accepted as arguments to such queries.  The idea is
    // that you generate a string '"Table"."Column"', which can then be interpolated into the 
    // SQL statement.  As an added bonus, when we change columns, it generates a compile error 
    // at the call site in addition to runtime errors when the string literals are encountered.
    public static class ColumnName<T> {
        /// <summary>
        /// Returns the bare column name, e.g. x =&gt; x.Foo gives "Foo", or "foo_col" if Foo
        /// carries [Column("foo_col")]; when no column name is set the member is cast to
        /// PropertyInfo, so a field selector throws InvalidCastException.
        /// </summary>
        public static string Of<TValue>(Expression<Func<T, TValue>> selector) {
            Expression body = selector;
            // An Expression<Func<...>> is a LambdaExpression, so this unwraps to the body the
            // switch inspects.
            if (body is LambdaExpression) body = ((LambdaExpression)body).Body;
           
            switch (body.NodeType) {
            case ExpressionType.MemberAccess:
                var attr = ((MemberExpression)body).Member.GetCustomAttribute(typeof(ColumnAttribute)) as ColumnAttribute;
                var column = (attr == null || attr.Name == null) ? ((PropertyInfo)((MemberExpression)body).Member).Name : attr.Name;
                return column;                                    
            default:
                throw new InvalidOperationException();            
            }            
        }

        public static string QualifiedOf<TValue>(Expression<Func<T, TValue>> selector) {
            Expression body = selector;
            if (body is LambdaExpression) body = ((LambdaExpression)body).Body;

            switch (body.NodeType) {
            case ExpressionType.MemberAccess:
                // The table type is that of the expression the member is read from (the lambda
                // parameter), not the member's declaring type, so x => x.Id on Feed gives
                // "Feed.Id".
                var tableMaybeType = ((MemberExpression)body).Expression.Type;
                // The inherit flag lets a TableAttribute on a base type supply the name; without
                // any TableAttribute the CLR type name is used.
                var tableAttr = tableMaybeType.GetCustomAttribute(typeof(TableAttribute), true) as TableAttribute;
                var tableName = (tableAttr != null) ? tableAttr.Name : tableMaybeType.Name;

                var columnAttr = ((MemberExpression)body).Member.GetCustomAttribute(typeof(ColumnAttribute)) as ColumnAttribute;
                var column = (columnAttr == null || columnAttr.Name == null) ? ((PropertyInfo)((MemberExpression)body).Member).Name : columnAttr.Name;
                return String.Format("{0}.{1}", tableName, column);
            default:
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// The caller-given prefix replaces the table name, e.g. outer "f" with x =&gt; x.Id gives
        /// "f.Id", which suits aliased or joined queries.
        /// </summary>
        public static string QualifiedOf<TValue>(string outer, Expression<Func<T, TValue>> selector) {
            Expression body = selector;
            if (body is LambdaExpression) body = ((LambdaExpression)body).Body;

            switch (body.NodeType) {
            case ExpressionType.MemberAccess:
                var innerColumnAttr = ((MemberExpression)body).Member.GetCustomAttribute(typeof(ColumnAttribute)) as ColumnAttribute;
                var column = (innerColumnAttr == null || innerColumnAttr.Name == null) ? ((PropertyInfo)((MemberExpression)body).Member).Name : innerColumnAttr.Name;
                return String.Format("{0}.{1}", outer, column);
            default:
                throw new InvalidOperationException();
            }
        }
    }

    public static class ColumnNameAs<T, U> {
        /// <summary>
        /// Example: outer "f", x =&gt; x.FeedId on T and y =&gt; y.Id on U gives "f.FeedId AS Id";
        /// the shared TValue makes both members the same type at compile time.
        /// </summary>
        public static string For<TValue>(string outer, Expression<Func<T, TValue>> selector, Expression<Func<U, TValue>> destSelector) {
            Expression body = selector;
            if (body is LambdaExpression) body = ((LambdaExpression)body).Body;
            var ret = new StringBuilder(64);
            switch (body.NodeType) {
            case ExpressionType.MemberAccess:
                var column = ((PropertyInfo)((MemberExpression)body).Member).Name;
                var columnAttr = ((MemberExpression)body).Member.GetCustomAttribute(typeof(ColumnAttribute)) as ColumnAttribute;
                if (columnAttr != null && columnAttr.Name != null) column = columnAttr.Name;                
                ret.Append(outer).Append(".").Append(column);
                break;
            default:
                throw new InvalidOperationException();
            }

            body = destSelector;
            if (body is LambdaExpression) body = ((LambdaExpression)body).Body;
            switch (body.NodeType) {
            case ExpressionType.MemberAccess:
                // The alias uses only the destination property name; a ColumnAttribute on U is not
                // consulted.
                ret.Append(" AS ").Append(((PropertyInfo)((MemberExpression)body).Member).Name);
                break;
            default:
                throw new InvalidOperationException();
            }
            return ret.ToString();
        }
    }
}
