/*
 * Turns a list of filter descriptions into a compiled-ready predicate expression over T, and
 * supplies the pattern-matching helpers that those expressions call at run time. The public
 * GetExpression reads the filters, builds one comparison or method call per filter through the
 * private single-filter overload, and folds them together with AndAlso or OrElse through Combine.
 * The static MethodInfo fields are resolved once by reflection and embedded into the trees, so the
 * helper methods are invoked when the resulting predicate is evaluated, not when it is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using Velvenor.ZenveVik.Management.Common;


namespace Velvenor.ZenveVik.Management.Core
{
    public static class ExpressionBuilder
    {
        //Methods
        private static readonly MethodInfo ContainsPatternMethod = typeof(ExpressionBuilder).GetMethod("ContainsPattern", new Type[] { typeof(string), typeof(string), typeof(bool) });
        /// <summary>
        /// These lookups use the default public binding, so the helper methods they name must stay
        /// public static with exactly these parameter types, or GetMethod yields null and the
        /// matching Expression.Call fails when a tree is built.
        /// </summary>
        private static readonly MethodInfo ContainsMethod = typeof(string).GetMethod("Contains", new Type[] { typeof(string) });
        private static readonly MethodInfo StartsWithMethod = typeof(string).GetMethod("StartsWith", new Type[] { typeof(string) });
        private static readonly MethodInfo EndsWithMethod = typeof(string).GetMethod("EndsWith", new Type[] { typeof(string) });
        /// <summary>
        /// Resolves the static three-argument string.Equals, used for case-insensitive equality
        /// with an invariant-culture comparison.
        /// </summary>
        private static readonly MethodInfo EqualsIgnoreCaseMethod = typeof(string).GetMethod("Equals", new Type[] { typeof(string), typeof(string), typeof(StringComparison) });
        private static readonly MethodInfo IsRegexMatchMethod = typeof(ExpressionBuilder).GetMethod("IsRegexMatch", new Type[] { typeof(string), typeof(string), typeof(bool) });
        private static readonly MethodInfo IsWildcardMatchMethod = typeof(ExpressionBuilder).GetMethod("IsWildcardMatch", new Type[] { typeof(string), typeof(string), typeof(bool) });
        private static readonly MethodInfo RegexMatchValueListMethod = typeof(ExpressionBuilder).GetMethod("RegexMatchValueList", new Type[] { typeof(string), typeof(string), typeof(bool) });

        //Methods
        public static bool RegexMatchValueList(string input, string pattern, bool ignoreCase)
        {
            try
            {
                // Returns false for a null or empty pattern before any regex work, so such a
                // filter matches nothing.
                if (string.IsNullOrEmpty(pattern))
                {
                    return false;
                }

                string newPattern = pattern;

                // Leading and trailing anchors are dropped because the pattern is wrapped in tab
                // delimiters below, where anchors would not fit.
                if (newPattern.StartsWith("^"))
                {
                    newPattern = newPattern.Substring(1, newPattern.Length - 1);
                }

                if (newPattern.EndsWith("$"))
                {
                    newPattern = newPattern.Substring(0, newPattern.Length - 1);
                }

                // A bare "*" or ".*" matches everything, including null or empty input, since this
                // check comes before the input check.
                if (newPattern == "*" || newPattern == ".*")
                {
                    return true;
                }

                if (string.IsNullOrEmpty(input))
                {
                    return false;
                }

                // The value must appear between two tab characters, so input is treated as a
                // tab-separated list: pattern "blue" becomes a tab, blue, tab and matches
                // "\tred\tblue\t" but not "blue" alone.
                newPattern = string.Format("[\t]{0}[\t]", newPattern);
                RegexOptions options = RegexOptions.Multiline;

                if (ignoreCase)
                {
                    options |= RegexOptions.IgnoreCase;
                }

                return Regex.Match(input, newPattern, options).Success;
            }
            catch
            {
                // Any failure, such as an invalid pattern, is reported as no match instead of
                // propagating out of the predicate.
                return false;
            }
        }

        public static bool ContainsPattern(string source, string pattern, bool ignoreCase)
        {
            // Converts wildcards to regex after escaping the rest: "re*" becomes "re.*" and "a?b"
            // becomes "a.b"; a lone "*" becomes ".*" and so matches anything.
            string newPattern = Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".");

            return RegexMatchValueList(source, newPattern, ignoreCase);
        }

        public static bool IsRegexMatch(string input, string pattern, bool ignoreCase)
        {
            try
            {
                if (string.IsNullOrEmpty(pattern))
                {
                    return false;
                }

                // The stripped copy only serves the match-everything check; the match itself uses
                // the pattern as passed, anchors included.
                string newPattern = pattern;

                if (newPattern.StartsWith("^"))
                {
                    newPattern = newPattern.Substring(1, newPattern.Length - 1);
                }

                if (newPattern.EndsWith("$"))
                {
                    newPattern = newPattern.Substring(0, newPattern.Length - 1);
                }

                // For example IsWildcardMatch("*") arrives as "^.*$", is stripped to ".*" and
                // returns true without evaluating the input.
                if (newPattern == "*" || newPattern == ".*")
                {
                    return true;
                }

                if (string.IsNullOrEmpty(input))
                {
                    return false;
                }

                RegexOptions options = ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None;

                return Regex.Match(input, pattern, options).Success;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsWildcardMatch(string input, string pattern, bool ignoreCase)
        {
            if (string.IsNullOrEmpty(pattern))
            {
                return false;
            }

            // Anchors the converted wildcard so it must cover the whole input: "a?c" becomes
            // "^a.c$", matching "abc" but not "xabc".
            string newPattern = "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";

            return IsRegexMatch(input, newPattern, ignoreCase);
        }

        public static Expression<Func<T, bool>> GetExpression<T>(IEnumerable<Filter> filters, LogicalOperator combinationOperator)
        {
            // An empty filter sequence yields null instead of a lambda, so callers must handle the
            // absence of a predicate.
            if (!filters.Any())
            {
                return null;
            }

            List<Filter> filterList = filters.ToList();
            // One shared parameter is threaded through every per-filter expression so all of them
            // refer to the same lambda argument.
            ParameterExpression param = Expression.Parameter(typeof(T), "t");
            Expression result = null;

            if (filterList.Count == 1)
            {
                result = GetExpression<T>(param, filterList[0]);
            }
            else if (filterList.Count == 2)
            {
                result = GetExpression<T>(param, filterList[0], filterList[1], combinationOperator);
            }
            else
            {
                // Filters are consumed two at a time and folded left; with And and filters A to E
                // this builds ((A && B) && (C && D)) && E.
                while (filterList.Count > 0)
                {
                    Filter filter1 = filterList[0];
                    Filter filter2 = filterList[1];

                    if (result == null)
                    {
                        //The first few
                        result = GetExpression<T>(param, filterList[0], filterList[1], combinationOperator);
                    }
                    else
                    {
                        result = Combine(result, GetExpression<T>(param, filterList[0], filterList[1], combinationOperator), combinationOperator);
                    }

                    // Removal is by value, taking the first equal element, which is the one just
                    // read from the front of the list.
                    filterList.Remove(filter1);
                    filterList.Remove(filter2);

                    // A single filter left over after a pair, when the count is odd, is attached
                    // on its own so the loop ends with an empty list.
                    if (filterList.Count == 1)
                    {
                        result = ExpressionBuilder.Combine(result, GetExpression<T>(param, filterList[0]), combinationOperator);
                        filterList.RemoveAt(0);
                    }
                }
            }

            return Expression.Lambda<Func<T, bool>>(result, new ParameterExpression[] { param });
        }

        private static Expression GetExpression<T>(ParameterExpression param, Filter filter)
        {
            Expression propExpression = null;

            // A dotted name is walked segment by segment, so "Address.City" becomes
            // t.Address.City, with each segment allowed to be a property or a field.
            if (filter.PropertyName.Contains('.'))
            {
                //Complex type property
                propExpression = param;

                foreach (string propertyName in filter.PropertyName.Split('.'))
                {
                    propExpression = Expression.PropertyOrField(propExpression, propertyName);
                }
            }
            else
            {
                //Simple type property
                propExpression = Expression.Property(param, filter.PropertyName);
            }

            // The constant's type is the runtime type of Value, so the binary comparisons below
            // need it to match the property's type exactly.
            ConstantExpression constantExpression = Expression.Constant(filter.Value);
            ConstantExpression ignoreCaseExpression = Expression.Constant(filter.IgnoreCase);
            Expression methodCallExpression;

            switch (filter.Option)
            {
                case FilterOption.Equal:
                    // Case-insensitive equality is applied only to string properties; for other
                    // types IgnoreCase is ignored and plain equality is used.
                    if (filter.IgnoreCase && propExpression.Type == typeof(string))
                    {
                        return Expression.Call(EqualsIgnoreCaseMethod, propExpression, constantExpression, Expression.Constant(StringComparison.InvariantCultureIgnoreCase));
                    }

                    return Expression.Equal(propExpression, constantExpression);

                case FilterOption.NotEqual:
                    return Expression.NotEqual(propExpression, constantExpression);

                case FilterOption.GreaterThan:
                    return Expression.GreaterThan(propExpression, constantExpression);

                case FilterOption.GreaterThanOrEqual:
                    return Expression.GreaterThanOrEqual(propExpression, constantExpression);

                case FilterOption.LessThan:
                    return Expression.LessThan(propExpression, constantExpression);

                case FilterOption.LessThanOrEqual:
                    return Expression.LessThanOrEqual(propExpression, constantExpression);

                case FilterOption.Contains:
                    // These string instance calls assume a string property and always compare
                    // case-sensitively, regardless of IgnoreCase.
                    return Expression.Call(propExpression, ContainsMethod, constantExpression);

                case FilterOption.NotContains:
                    return Expression.Not(Expression.Call(propExpression, ContainsMethod, constantExpression));

                case FilterOption.StartsWith:
                    return Expression.Call(propExpression, StartsWithMethod, constantExpression);

                case FilterOption.EndsWith:
                    return Expression.Call(propExpression, EndsWithMethod, constantExpression);

                case FilterOption.IsRegexMatch:
                    // The helper cases pass IgnoreCase through as a constant argument, so case
                    // handling is decided inside the helper when the predicate runs.
                    methodCallExpression = Expression.Call(IsRegexMatchMethod, propExpression, constantExpression, ignoreCaseExpression);

                    return methodCallExpression;

                case FilterOption.IsWildcardMatch:
                    methodCallExpression = Expression.Call(IsWildcardMatchMethod, propExpression, constantExpression, ignoreCaseExpression);

                    return methodCallExpression;

                case FilterOption.ContainsPattern:
                    methodCallExpression = Expression.Call(ContainsPatternMethod, propExpression, constantExpression, ignoreCaseExpression);

                    return methodCallExpression;

                case FilterOption.RegexMatchValueList:
                    methodCallExpression = Expression.Call(RegexMatchValueListMethod, propExpression, constantExpression, ignoreCaseExpression);

                    return methodCallExpression;

                default:
                    // Any option not listed here produces null, which the callers pass on without
                    // checking.
                    return null;
            }
        }

        private static BinaryExpression GetExpression<T>(ParameterExpression param, Filter filter1, Filter filter2, LogicalOperator combinationOperator)
        {
            // Both sides are built against the same parameter so the combined expression stays a
            // single-argument predicate.
            Expression bin1 = GetExpression<T>(param, filter1);
            Expression bin2 = GetExpression<T>(param, filter2);

            return Combine(bin1, bin2, combinationOperator);
        }

        private static BinaryExpression Combine(this Expression left, Expression right, LogicalOperator combinationOperator)
        {
            BinaryExpression result;

            // AndAlso and OrElse short-circuit, so the right operand is not evaluated once the
            // left one decides the result; any value other than And selects Or.
            if (combinationOperator == LogicalOperator.And)
            {
                result = Expression.AndAlso(left, right);
            }
            else
            {
                result = Expression.OrElse(left, right);
            }

            return result;
        }
    }
}
