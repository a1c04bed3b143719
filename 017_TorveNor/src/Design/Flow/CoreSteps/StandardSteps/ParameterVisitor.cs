/*
 * Walks a parsed NCalc expression tree and collects the parameter names it references. Plain
 * identifiers go into Variables, but a lone letters-only identifier passed to one of the named
 * list functions goes into ListVariables instead. A caller builds the visitor, has the root
 * expression accept it, then reads both sets, which only grow across visits.
 */
using NCalc.Domain;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    internal class ParameterVisitor :LogicalExpressionVisitor
    {
        List<string> listFunctions;

        public HashSet<string> Variables = new HashSet<string>();
        public HashSet<string> ListVariables = new HashSet<string>();

        public ParameterVisitor(IEnumerable<string> namesOfListFunctions)
        {
            // A null name list is treated as empty, so no call counts as a list function.
            this.listFunctions = new List<string>(namesOfListFunctions ?? new string[] { });
        }

        public override void Visit(BinaryExpression expression)
        {
            expression.LeftExpression.Accept(this);
            expression.RightExpression.Accept(this);
        }

        public override void Visit(ValueExpression expression)
        {

        }

        public override void Visit(Identifier function)
        {
            this.Variables.Add(function.Name);
        }

        public override void Visit(Function function)
        {
            // With Sum listed, Sum(items) records items as a list variable, while Sum(items, x) or
            // Sum(a1) falls through and records the names in Variables.
            if (listFunctions.Contains(function.Identifier.Name) && function.Expressions.Length == 1 && function.Expressions[0] is Identifier)
            {
                var name = (function.Expressions[0] as Identifier).Name;
                if (IsVariable(name))
                {
                    this.ListVariables.Add(name);
                    return;
                }
            }
            // The function's own name is never visited, so it never lands in Variables.
            foreach (var element in function.Expressions)
            {
                element.Accept(this);
            }

        }

        public override void Visit(UnaryExpression expression)
        {
            expression.Expression.Accept(this);
        }

        public override void Visit(TernaryExpression expression)
        {
            expression.LeftExpression.Accept(this);
            expression.MiddleExpression.Accept(this);
            expression.RightExpression.Accept(this);
        }

        public override void Visit(LogicalExpression expression)
        {
            
        }

        private bool IsVariable(string name)
        {
            if (name.ToCharArray().Any(c => !Char.IsLetter(c)))
                return false;
            return true;
        }
    }
}
