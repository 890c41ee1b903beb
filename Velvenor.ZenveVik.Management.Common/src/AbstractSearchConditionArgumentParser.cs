/*
 * Turns a free-text search string into a SearchConditionExpression: one Filter per space-separated
 * token, all joined by one logical operator. Parse first strips whitespace around comparison
 * operators, then removes single quotes around values and turns the spaces inside them into tabs.
 * It then splits on spaces and restores the tabs to spaces in each token. Quoted values after an
 * operator are handled first, then quoted values before one, and last plain quoted words. Tokens
 * holding an operator are split into property and value. Subclasses supply property-name
 * resolution, the default property and Filter creation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velvenor.ZenveVik.Management.Common
{
    public abstract class AbstractSearchConditionArgumentParser
    {
        /// <summary>
        /// Kept as an ordered list, not a dictionary, because lookups take the first match. The
        /// two-character operators sit before "=", "&gt;" and "&lt;", so "age&gt;=30" resolves to
        /// GreaterThanOrEqual rather than Equal or GreaterThan.
        /// </summary>
        private readonly List<KeyValuePair<string, FilterOption>> filterOptionMap;

        /// <summary>
        /// filterOption is null when the token holds no operator; the token is then matched against
        /// the default property.
        /// </summary>
        protected abstract Filter CreateFilter(string propertyName, string propertyValue, FilterOption? filterOption, bool ignoreCase);

        /// <summary>
        /// A null or empty result makes Parse treat the whole token, operator included, as a value
        /// for the default property.
        /// </summary>
        protected abstract string ResolvePropertyName(string propertyName);

        protected abstract string GetDefaultPropertyName();

        protected AbstractSearchConditionArgumentParser()
        {
            filterOptionMap = new List<KeyValuePair<string, FilterOption>>
            {
                new KeyValuePair<string, FilterOption>(">=", FilterOption.GreaterThanOrEqual),
                new KeyValuePair<string, FilterOption>("<=", FilterOption.LessThanOrEqual),
                new KeyValuePair<string, FilterOption>("=", FilterOption.Equal),
                new KeyValuePair<string, FilterOption>(">", FilterOption.GreaterThan),
                new KeyValuePair<string, FilterOption>("<", FilterOption.LessThan),
            };
        }

        /// <summary>
        /// Throws ArgumentException on null, empty or all-whitespace input. With the default
        /// arguments every filter is ANDed and case-insensitive.
        /// </summary>
        public SearchConditionExpression Parse(string value, LogicalOperator logicalOperator = LogicalOperator.And, bool ignoreCase = true)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("Value is null or empty");
            }
            string trimedValue = value.Trim();
            // Must run before quote handling, which looks for a quote directly after an operator:
            // "name = 'a b'" becomes "name='a b'".
            trimedValue = CleanSpaces(trimedValue);
            trimedValue = HandleSingleQuotes(trimedValue);
            // Spaces inside quoted values are tabs by now, so each quoted value stays within one
            // token.
            string[] arguments = trimedValue.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (!arguments.Any())
            {
                throw new ArgumentException("No arguments found");
            }
            List<Filter> filters = new List<Filter>();
            foreach (string command in arguments)
            {
                // Restores the spaces that quote handling hid as tabs, e.g. "name=John\tSmith"
                // becomes "name=John Smith".
                var processedCommand = command.Replace('\t', ' ');
                FilterOption? filterOption = FindFilterOption(processedCommand);
                Filter filter;
                if (filterOption.HasValue)
                {
                    string s = FilterOptionToString(filterOption.Value);
                    // Splits at the first occurrence of the matched operator, so in "a=b=c" the
                    // property is "a" and the value "b=c".
                    int splitIndex = processedCommand.IndexOf(s, StringComparison.InvariantCultureIgnoreCase);
                    string propertyNameTemp = processedCommand.Substring(0, splitIndex);
                    string propertyName = ResolvePropertyName(propertyNameTemp);
                    if (!string.IsNullOrEmpty(propertyName))
                    {
                        string propertyValueTemp = processedCommand.Substring(splitIndex + s.Length, processedCommand.Length - (splitIndex + s.Length));
                        filter = CreateFilter(propertyName, propertyValueTemp, filterOption, ignoreCase);
                    }
                    else
                    {
                        string defaultName = GetDefaultPropertyName();
                        filter = CreateFilter(defaultName, processedCommand, filterOption, ignoreCase);
                    }
                }
                else
                {
                    string defaultName = GetDefaultPropertyName();
                    filter = CreateFilter(defaultName, processedCommand, null, ignoreCase);
                }
                filters.Add(filter);
            }

            return new SearchConditionExpression { Filters = filters, LogicalOperator = logicalOperator };
        }

        /// <summary>
        /// Finds each occurrence of sequence followed by a quote and searches for a closing quote.
        /// That is a quote followed by a space, or the last character. Both quotes are removed and
        /// the spaces between them become tabs. Example with sequence "=": "name='John Smith'
        /// age&gt;=30" becomes "name=John\tSmith age&gt;=30". If no closing quote is found, the
        /// text is left unchanged.
        /// </summary>
        private static string HandleSingleQuotes(string value, string sequence)
        {
            string actualSequence = sequence + "'";
            var firstQuoteIndex = value.IndexOf(actualSequence, StringComparison.InvariantCultureIgnoreCase);
            while (firstQuoteIndex >= 0)
            {
                var secondQuoteIndex = value.IndexOf("'", firstQuoteIndex + actualSequence.Length, StringComparison.InvariantCultureIgnoreCase);
                bool endQuoteFound = false;
                if (secondQuoteIndex >= 0)
                {
                    while (!endQuoteFound && secondQuoteIndex >= 0)
                    {
                        // A quote at the very end of the string always closes the value.
                        if (secondQuoteIndex < value.Length - 1)
                        {
                            var nextCharAfterQuote = value[secondQuoteIndex + 1];
                            if (nextCharAfterQuote == ' ')
                            {
                                endQuoteFound = true;
                                break;
                            }
                            else
                            {
                                secondQuoteIndex = value.IndexOf("'", secondQuoteIndex + 1, StringComparison.InvariantCultureIgnoreCase);
                            }
                        }
                        else
                        {
                            endQuoteFound = true;
                            break;
                        }
                    }
                }

                if (endQuoteFound)
                {
                    // Keeps the text up to and including the operator but drops the opening quote.
                    var part1 = value.Substring(0, firstQuoteIndex + actualSequence.Length - 1);

                    var part2 = value.Substring(firstQuoteIndex + actualSequence.Length, secondQuoteIndex - (firstQuoteIndex + actualSequence.Length));
                    part2 = part2.Replace(' ', '\t');
                    var part3 = value.Substring(secondQuoteIndex + 1, value.Length - (secondQuoteIndex + 1));
                    value = part1 + part2 + part3;
                }
                // Continues after the current match. Math.Min keeps the start index within range
                // because removing two quotes shortened the string.
                firstQuoteIndex = value.IndexOf(actualSequence, Math.Min(firstQuoteIndex + actualSequence.Length, value.Length), StringComparison.InvariantCultureIgnoreCase);
            }

            return value;
        }

        private static string HandleStringsAfterSequences(string value, IEnumerable<string> sequences)
        {
            // Applies each sequence in list order, feeding each result into the next pass.
            return sequences.Aggregate(value, HandleSingleQuotes);
        }

        private static string Reverse(string value)
        {
            char[] charArray = value.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        private static string[] Reverse(string[] values)
        {
            var length = values.Length;
            var reversedValues = new string[length];
            for (var i = 0; i < length; i++)
            {
                reversedValues[i] = Reverse(values[i]);
            }

            return reversedValues;
        }

        /// <summary>
        /// Moves every whitespace-delimited token containing one of the sequences to the front, in
        /// sequence order, then quote-processes the remaining text on a bare quote. Example with
        /// "=": "foo name=John\tSmith bar" gives "name=John\tSmith" + " " + "foo  bar". The doubled
        /// space is dropped later by the split in Parse.
        /// </summary>
        private static string HandleSimpleStrings(string s, IEnumerable<string> sequences)
        {
            var enumerable = sequences as string[] ?? sequences.ToArray();
            List<string> arguments = new List<string>();
            foreach (var sequence in enumerable)
            {
                var firstIndex = s.IndexOf(sequence, StringComparison.InvariantCultureIgnoreCase);
                while (firstIndex >= 0)
                {
                    int to = 0;
                    var endIndex = s.IndexOf(' ', firstIndex + sequence.Length);
                    if (endIndex >= 0)
                    {
                        to = endIndex - 1;
                    }
                    else
                    {
                        to = s.Length - 1;
                    }
                    int from = 0;
                    // Scans back for the space before the token. The loop stops above index 0, so
                    // when no space is found the token starts at the beginning.
                    for (int i = firstIndex - 1; i > 0; i--)
                    {
                        if (s[i] == ' ')
                        {
                            from = i + 1;
                            break;
                        }
                    }
                    string part1 = s.Substring(from, (to - from) + sequence.Length);
                    arguments.Add(part1);
                    string part2 = s.Substring(0, from);
                    // Starts at the space after the token, so the text left over still has a
                    // separator.
                    string part3 = s.Substring(to + 1, s.Length - (to + sequence.Length));
                    s = part2 + part3;
                    firstIndex = s.IndexOf(sequence, StringComparison.InvariantCultureIgnoreCase);
                }
            }
            var finalValue = string.Join(" ", arguments);
            var remaining = HandleSingleQuotes(s, string.Empty);

            return finalValue + " " + remaining;
        }

        /// <summary>
        /// Runs three passes. The first handles quotes after operators. The second reverses the
        /// text and the operators, so "'a b'=x" is handled as if the quote followed the operator,
        /// then reverses back. The third, HandleSimpleStrings, reorders operator tokens and handles
        /// bare quoted words.
        /// </summary>
        private string HandleSingleQuotes(string value)
        {
            //Handle Sequences
            var stringSequences = filterOptionMap.Select(x => x.Key).ToArray();
            var firstValue = HandleStringsAfterSequences(value, stringSequences);
            stringSequences = Reverse(stringSequences);
            return HandleSimpleStrings(Reverse(HandleStringsAfterSequences(Reverse(firstValue), stringSequences)), stringSequences);
        }

        /// <summary>
        /// Removes whitespace on both sides of every operator occurrence, e.g. "age &gt;= 30"
        /// becomes "age&gt;=30". The "=" pass also meets the "=" inside "&gt;=", which is already
        /// trimmed.
        /// </summary>
        private string CleanSpaces(string value)
        {
            foreach (var keySequence in filterOptionMap.Select(x => x.Key))
            {
                var operatorIndex = value.IndexOf(keySequence, StringComparison.InvariantCultureIgnoreCase);
                while (operatorIndex >= 0)
                {
                    var part1 = value.Substring(0, operatorIndex);
                    var part2 = value.Substring(operatorIndex + keySequence.Length, value.Length - (operatorIndex + keySequence.Length));
                    value = part1.Trim() + keySequence + part2.Trim();
                    // Resumes after the operator just rebuilt so the same occurrence is not
                    // matched again.
                    operatorIndex = value.IndexOf(keySequence, part1.Trim().Length + keySequence.Length, StringComparison.InvariantCultureIgnoreCase);
                }
            }
            return value;
        }

        private FilterOption? FindFilterOption(string value)
        {
            // Find returns a default pair with a null Key when nothing matches; that is mapped to
            // null here.
            var result = filterOptionMap.Find(x => value.Contains(x.Key));
            if (result.Key != null)
            {
                return result.Value;
            }
            return null;
        }

        /// <summary>
        /// Reverse lookup of an operator's text. It gives Parse the exact substring to split on and
        /// its length.
        /// </summary>
        private string FilterOptionToString(FilterOption filterOption)
        {
            var result = filterOptionMap.Find(x => x.Value == filterOption);
            if (result.Key != null)
            {
                return result.Key;
            }
            return null;
        }
    }
}
