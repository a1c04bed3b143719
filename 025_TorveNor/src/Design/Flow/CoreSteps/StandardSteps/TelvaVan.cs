/*
 * Extends the NCalc Expression with list functions and with a way to find which names a formula
 * uses and what type it yields. Each constructor hooks BuildEvaluations and BuildParameters to
 * NCalc's events. Reading SimpleVariableNames, ListVariableNames or ReturnType runs CheckVarNames.
 * It sorts names with ParameterVisitor, then evaluates once while BuildParameters feeds values,
 * and keeps the result's type. The doingVariableEvaluation flag links these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using NCalc;
using NCalc.Domain;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	public class TelvaVan : Expression
	{
		public TelvaVan(string expression) : base(expression)
		{
			this.Initialize();
		}

		public TelvaVan(string expression, EvaluateOptions options) : base(expression, options)
		{
			this.Initialize();
		}

		public TelvaVan(LogicalExpression expression) : base(expression)
		{
			this.Initialize();
		}

		public TelvaVan(LogicalExpression expression, EvaluateOptions options) : base(expression, options)
		{
			this.Initialize();
		}

		private void Initialize()
		{
			this.EvaluateFunction += BuildEvaluations;
			this.EvaluateParameter += BuildParameters;
		}


		public string ExpressionValue => this.OriginalExpression;

		System.Type returnType = null;
		private bool doingVariableEvaluation = false;

		/// <summary>
		/// Supplies values only during the CheckVarNames pass. A name the visitor found as a simple
		/// variable gets 1, and any other name gets a three-item decimal array, so list functions
		/// have something to iterate. Outside the pass it sets nothing.
		/// </summary>
		private void BuildParameters(string name, ParameterArgs args)
		{
			if (this.doingVariableEvaluation)
			{
				if (this.variableNames.Contains(name))
				{
					args.Result = 1;
				}
				else
				{
					args.Result = new[] { 1m, 2, 3 };
				}
				args.HasResult = true;
			}
		}

		List<string> variableNames = new List<string>();
		public string[] SimpleVariableNames
		{
			get
			{
				this.CheckVarNames();
				return this.variableNames.ToArray();
			}
		}

		List<string> arrayVariableNames = new List<string>();
		public string[] ListVariableNames
		{
			get
			{
				this.CheckVarNames();
				return this.arrayVariableNames.ToArray();
			}
		}

		public System.Type ReturnType
		{
			get
			{
				this.CheckVarNames();
				return this.returnType;
			}
		}
		private void CheckVarNames()
		{
			// Runs when no type is known yet or both name lists are empty, so a formula without
			// names, such as "2 + 3", repeats the pass on each read. The flag also stops the
			// nested Evaluate from re-entering.
			if (!this.doingVariableEvaluation && (this.returnType == null || this.variableNames.Count==0 && this.arrayVariableNames.Count==0))
			{
				this.doingVariableEvaluation = true;
				try
				{
					// Have to call HasErrors here to cause NCalc to build the LogicalExpression
					if (HasErrors())
					{

					}

					ParameterVisitor visitor = new ParameterVisitor(new[] { "minimum", "min", "maximum", "max", "sum", "count", "average", "avg", "median", "stddev" });
					base.ParsedExpression.Accept(visitor);
					this.variableNames = visitor.Variables.ToList();
					this.arrayVariableNames = visitor.ListVariables.ToList();
					// The type comes from this one result, so it depends on the values
					// BuildParameters gave.
					this.returnType = Evaluate().GetType();
				}
				finally
				{
					this.doingVariableEvaluation = false;
				}
			}
		}

		private void BuildEvaluations(string name, FunctionArgs args)
		{
			// Lowering makes "SUM" and "sum" land on the same case; names outside the switch get
			// no result here.
			name = name.ToLower();
			switch (name)
			{
				case "minimum":
				case "min":
					// Starts above every value so the first item replaces it; {3, 1, 2} gives 1,
					// and an empty list leaves double.MaxValue.
					double lowest = double.MaxValue;
					List<object> listToMinEval = this.GetListValues(args);
					foreach (object listObject in listToMinEval)
					{
						if (Convert.ToDouble(listObject) < lowest)
						{
							lowest = Convert.ToDouble(listObject);
						}
					}
					args.Result = lowest;
					break;
				case "maximum":
				case "max":
					double highest = double.MinValue;
					List<object> listToMaxEval = this.GetListValues(args);
					foreach (object listObject in listToMaxEval)
					{
						if (Convert.ToDouble(listObject) > highest)
						{
							highest = Convert.ToDouble(listObject);
						}
					}
					args.Result = highest;
					break;
				case "sum":
					double sum = 0;
					List<object> listToSumEval = this.GetListValues(args);
					foreach (object listObject in listToSumEval)
					{
						sum += Convert.ToDouble(listObject);
					}
					args.Result = sum;
					break;
				case "count":
					args.Result = this.GetListValues(args).Count;
					break;
				case "average":
				case "avg":
					double avgSum = 0;
					List<object> listToAvgEval = this.GetListValues(args);
					foreach (object listObject in listToAvgEval)
					{
						avgSum += Convert.ToDouble(listObject);
					}
					args.Result = avgSum / listToAvgEval.Count;
					break;
				case "median":
					List<object> listToMedianEval = this.GetListValues(args);
					double[] sortedMedianList = listToMedianEval.Select(mc => Convert.ToDouble(mc)).ToArray();
					Array.Sort(sortedMedianList);
					// Averages the two middle values for even counts: {1, 2, 3, 4} gives (2 + 3) / 2 = 2.5.
					int medianIndex = Math.Abs(listToMedianEval.Count / 2);
					// Odd counts take the middle item: {5, 1, 3} sorts to {1, 3, 5}, index 3 / 2 =
					// 1, giving 3.
					args.Result = listToMedianEval.Count % 2 == 0
						? (sortedMedianList.ElementAt(medianIndex - 1) + sortedMedianList.ElementAt(medianIndex)) / 2
						: sortedMedianList.ElementAt(medianIndex);
					break;
				case "stddev":

					List<object> listToStdDevEval = this.GetListValues(args);
					double[] sortedStdDevList = listToStdDevEval.Select(mc => Convert.ToDouble(mc)).ToArray();
					double stdDevAverage = sortedStdDevList.Average();
					double sumOfSquaresOfDifferences = sortedStdDevList.Sum(d => Math.Pow(d - stdDevAverage, 2));
					// Divides by count minus one: {1, 2, 3} has mean 2 and squared differences
					// summing to 2, and the square root of 2 / 2 gives 1.
					args.Result = Math.Sqrt(sumOfSquaresOfDifferences / (sortedStdDevList.Count() - 1));
					break;
			}
		}

		/// <summary>
		/// A single argument that evaluates to an array is flattened, so sum(x) with x = {1, 2, 3}
		/// yields three items. With several arguments, each is evaluated and added as is. No
		/// arguments throws.
		/// </summary>
		private List<object> GetListValues(FunctionArgs args)
		{
			List<object> ret = new List<object>();
			if (args.Parameters == null || args.Parameters.Length == 0)
				throw new Exception("Must have parameters");
			if (args.Parameters.Length == 1)
			{
				object singleParam = args.Parameters[0].Evaluate();
				if (singleParam is Array)
				{
					Array arrayParam = (Array)singleParam;
					foreach (object value in arrayParam)
					{
						ret.Add(value);
					}
				}
				else
				{
					ret.Add(singleParam);
				}
			}
			else
			{
				foreach (Expression exp in args.Parameters)
				{
					object evaluation = exp.Evaluate();
					ret.Add(evaluation);
				}
			}
			return ret;
		}
	}

	/// <summary>
	/// Collects identifiers from a parsed tree into sets, so a repeated name is kept once.
	/// ListVariables holds names passed alone to one of the constructor's list functions; Variables
	/// holds the rest.
	/// </summary>
	class ParameterVisitor : LogicalExpressionVisitor
	{
		public HashSet<string> Variables = new HashSet<string>();
		public HashSet<string> ListVariables = new HashSet<string>();
		List<string> listFunctions;

		public ParameterVisitor(IEnumerable<string> namesOfListFunctions)
		{
			listFunctions = new List<string>(namesOfListFunctions ?? new string[0]);
		}

		public override void Visit(BinaryExpression expression)
		{
			expression.LeftExpression.Accept(this);
			expression.RightExpression.Accept(this);
		}

		public override void Visit(ValueExpression expression)
		{
			//NOTE: if you visit a value expression you're not visiting any variables.
		}

		public override void Visit(Identifier function)
		{
			this.Variables.Add(function.Name);
		}

		/// <summary>
		/// A list function whose only argument is a letters-only identifier records it as a list
		/// variable and stops, so sum(values) never adds values to Variables. sum(item1) or sum(a,
		/// b) visit each argument instead. The function-name match is case-sensitive.
		/// </summary>
		public override void Visit(NCalc.Domain.Function function)
		{
			if (this.listFunctions.Contains(function.Identifier.Name))
			{
				if (function.Expressions.Length == 1 && function.Expressions[0] is Identifier)
				{
					string dataName = (function.Expressions[0] as Identifier).Name;
					if(IsVariable(dataName))
					{
						this.ListVariables.Add(dataName);
						return;
					}
				}
			}
			foreach (LogicalExpression exp in function.Expressions)
				exp.Accept(this);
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
			// Any non-letter, such as a digit or underscore, makes this false.
			if (name.ToCharArray().Any(c => !Char.IsLetter(c)))
			{
				return false;
			}
			return true;
		}
	}
}
