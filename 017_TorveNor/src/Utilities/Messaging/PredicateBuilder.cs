using System;
using System.Linq;
using System.Linq.Expressions;

namespace TorveNor.Utilities.Messaging
{
    /// <summary>
    /// Represents an experimental object to build <see cref="Predicate{T}"/> expressions.
    /// </summary>
    public static class PredicateBuilder
    {
        /// <summary>
        /// Returns an predicate that evaluates true.
        /// </summary>
        public static Expression<Func<T, bool>> True<T>() { return f => true; }

        /// <summary>
        /// Returns an predicate that evaluates false.
        /// </summary>
        public static Expression<Func<T, bool>> False<T>() { return f => false; }

        /// <summary>
        /// Combines two predicates using logical Or operator.
        /// </summary>
        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> expr1,
                                                      Expression<Func<T, bool>> expr2)
        {
            // expr2 is invoked with expr1's parameters, so both sides share one parameter; for
            // example, x => x > 1 with x => x < 5 gives x => x > 1 || Invoke(expr2, x).
            var invokedExpr = Expression.Invoke(expr2, expr1.Parameters.Cast<Expression>());
            // OrElse short-circuits, so expr2 is not evaluated when expr1 is true.
            return Expression.Lambda<Func<T, bool>>
                  (Expression.OrElse(expr1.Body, invokedExpr), expr1.Parameters);
        }

        /// <summary>
        /// Combines two predicates using logical And operator.
        /// </summary>
        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> expr1,
                                                       Expression<Func<T, bool>> expr2)
        {
            // AndAlso short-circuits, so expr2 is not evaluated when expr1 is false.
            var invokedExpr = Expression.Invoke(expr2, expr1.Parameters.Cast<Expression>());
            return Expression.Lambda<Func<T, bool>>
                  (Expression.AndAlso(expr1.Body, invokedExpr), expr1.Parameters);
        }
    }
}
