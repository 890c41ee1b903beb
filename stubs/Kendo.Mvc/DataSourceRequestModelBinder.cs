// Stand-in for Kendo.Mvc (Kendo UI for ASP.NET MVC), which is not served: reads a grid's request
// fields into a DataSourceRequest. Sorts come as "Member-asc~Member-desc", filters as
// "Member~operator~value" joined with "~and~" / "~or~" and grouped in parentheses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Web.Mvc;
using Kendo.Mvc.UI;

namespace Kendo.Mvc.Infrastructure
{
    public class DataSourceRequestModelBinder : IModelBinder
    {
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            var request = new DataSourceRequest();

            int page;
            if (int.TryParse(GetValue(bindingContext, "page"), out page))
            {
                request.Page = page;
            }

            int pageSize;
            if (int.TryParse(GetValue(bindingContext, "pageSize"), out pageSize))
            {
                request.PageSize = pageSize;
            }

            // This stub reads only page, pageSize, sort and filter and ignores the group and
            // aggregate fields, unlike the Kendo binder, which also fills the request's groups and
            // aggregates.
            request.Sorts = ParseSorts(GetValue(bindingContext, "sort"));
            request.Filters = ParseFilters(GetValue(bindingContext, "filter"));

            return request;
        }

        private static string GetValue(ModelBindingContext bindingContext, string key)
        {
            var result = bindingContext.ValueProvider.GetValue(key);
            return result == null ? null : result.AttemptedValue;
        }

        private static IList<SortDescriptor> ParseSorts(string sort)
        {
            var sorts = new List<SortDescriptor>();
            if (string.IsNullOrEmpty(sort))
            {
                return sorts;
            }

            foreach (var part in sort.Split('~'))
            {
                var dash = part.LastIndexOf('-');
                var member = dash < 0 ? part : part.Substring(0, dash);
                var direction = dash >= 0 && part.Substring(dash + 1) == "desc" ? ListSortDirection.Descending : ListSortDirection.Ascending;
                sorts.Add(new SortDescriptor(member, direction));
            }

            return sorts;
        }

        private static IList<IFilterDescriptor> ParseFilters(string filter)
        {
            var filters = new List<IFilterDescriptor>();
            if (string.IsNullOrEmpty(filter))
            {
                return filters;
            }

            var parser = new FilterParser(filter);
            filters.Add(parser.ParseOr());
            return filters;
        }

        /// <summary>
        /// Recursive descent over the grid's filter text; "and" binds tighter than "or".
        /// </summary>
        private class FilterParser
        {
            private readonly List<string> tokens;
            private int position;

            public FilterParser(string text)
            {
                tokens = Tokenize(text);
            }

            public IFilterDescriptor ParseOr()
            {
                return ParseComposite(FilterCompositionLogicalOperator.Or, "or", ParseAnd);
            }

            private IFilterDescriptor ParseAnd()
            {
                return ParseComposite(FilterCompositionLogicalOperator.And, "and", ParsePrimary);
            }

            private IFilterDescriptor ParseComposite(FilterCompositionLogicalOperator logicalOperator, string keyword, Func<IFilterDescriptor> parseOperand)
            {
                var first = parseOperand();
                if (Peek() != keyword)
                {
                    return first;
                }

                var composite = new CompositeFilterDescriptor { LogicalOperator = logicalOperator };
                composite.FilterDescriptors.Add(first);
                while (Peek() == keyword)
                {
                    position++;
                    composite.FilterDescriptors.Add(parseOperand());
                }
                return composite;
            }

            private IFilterDescriptor ParsePrimary()
            {
                if (Peek() == "(")
                {
                    position++;
                    var inner = ParseOr();
                    Expect(")");
                    return inner;
                }

                var member = Next();
                var filterOperator = ToOperator(Next());
                var value = ToValue(Next());
                return new FilterDescriptor(member, filterOperator, value);
            }

            private string Peek()
            {
                return position < tokens.Count ? tokens[position] : null;
            }

            private string Next()
            {
                if (position >= tokens.Count)
                {
                    throw new FormatException("Filter ends early");
                }
                return tokens[position++];
            }

            private void Expect(string token)
            {
                if (Next() != token)
                {
                    throw new FormatException("Expected " + token + " in filter");
                }
            }

            private static FilterOperator ToOperator(string token)
            {
                switch (token)
                {
                    case "eq": return FilterOperator.IsEqualTo;
                    case "neq": return FilterOperator.IsNotEqualTo;
                    case "lt": return FilterOperator.IsLessThan;
                    case "lte": return FilterOperator.IsLessThanOrEqualTo;
                    case "gt": return FilterOperator.IsGreaterThan;
                    case "gte": return FilterOperator.IsGreaterThanOrEqualTo;
                    case "startswith": return FilterOperator.StartsWith;
                    case "endswith": return FilterOperator.EndsWith;
                    case "contains": return FilterOperator.Contains;
                    case "doesnotcontain": return FilterOperator.DoesNotContain;
                    case "in": return FilterOperator.IsContainedIn;
                    default: throw new FormatException("Unknown filter operator " + token);
                }
            }

            /// <summary>
            /// Quoted text is a string, datetime'...' a date, true/false a bool, null null, the
            /// rest a number.
            /// </summary>
            private static object ToValue(string token)
            {
                if (token.StartsWith("'"))
                {
                    return token.Substring(1, token.Length - 2).Replace("''", "'");
                }
                if (token.StartsWith("datetime'"))
                {
                    return DateTime.Parse(token.Substring(9, token.Length - 10), CultureInfo.InvariantCulture);
                }
                if (token == "true" || token == "false")
                {
                    return token == "true";
                }
                if (token == "null")
                {
                    return null;
                }
                return decimal.Parse(token, CultureInfo.InvariantCulture);
            }

            private static List<string> Tokenize(string text)
            {
                var result = new List<string>();
                var current = new StringBuilder();
                for (int i = 0; i < text.Length; i++)
                {
                    char c = text[i];
                    if (c == '\'')
                    {
                        // A quoted value runs to the next lone quote; '' stands for one quote.
                        current.Append(c);
                        i++;
                        while (i < text.Length)
                        {
                            current.Append(text[i]);
                            if (text[i] == '\'')
                            {
                                if (i + 1 < text.Length && text[i + 1] == '\'')
                                {
                                    current.Append('\'');
                                    i++;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            i++;
                        }
                    }
                    else if (c == '~')
                    {
                        Flush(current, result);
                    }
                    else if (c == '(' || c == ')')
                    {
                        Flush(current, result);
                        result.Add(c.ToString());
                    }
                    else
                    {
                        current.Append(c);
                    }
                }
                Flush(current, result);
                return result;
            }

            private static void Flush(StringBuilder current, List<string> result)
            {
                if (current.Length > 0)
                {
                    result.Add(current.ToString());
                    current.Clear();
                }
            }
        }
    }
}
