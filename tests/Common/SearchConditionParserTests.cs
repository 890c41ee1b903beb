/*
 * Runs the user and device search-condition parsers through their shared Instance and checks the
 * filters they return: the property each token maps to, its filter option and typed value, and how
 * unclosed quotes, spaced operators and empty input are handled.
 */
using System;
using System.Linq;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Common.Users;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Common
{
    /// <summary>
    /// The search-condition parsers turning the console's search line into the filters the server
    /// evaluates on its user and device indexes.
    /// </summary>
    public class SearchConditionParserTests
    {
        [Fact]
        public void UserSearchLineBecomesFiltersOnKnownFieldsAndTheSearchKey()
        {
            // The quoted value keeps its inner space and the spaced "=" still binds it to name.
            // The bare word becomes a search-key pattern, and the non-numeric resource id comes
            // back as 0.
            var result = UserSearchConditionArgumentParser.Instance.Parse("name = 'John Smith' smith resourceid=abc", LogicalOperator.Or);

            Assert.Equal(LogicalOperator.Or, result.LogicalOperator);
            // Each filter is flattened to "property option value" and sorted, so the assertion
            // does not depend on the order the parser emits filters in.
            var filters = result.Filters.Select(f => f.PropertyName + " " + f.Option + " " + f.Value).OrderBy(x => x);
            Assert.Equal(new[] { "ResourceID Equal 0", "SearchKey ContainsPattern *smith*", "UserName IsWildcardMatch John Smith" }, filters);
        }

        [Fact]
        public void DeviceSearchLineKeepsTheTypedOperatorOnlyForTheCreationTime()
        {
            // Only creationtime keeps its ">="; the "<" on id becomes Equal. The value strings are
            // converted to a DateTime and an int, and the wildcard group name gets
            // ContainsPattern.
            var result = DeviceSearchConditionArgumentParser.Instance.Parse("creationtime>=2020-01-31 id<7 devicegroup=lab* color=red");

            var filters = result.Filters.ToDictionary(f => f.PropertyName);
            Assert.Equal(FilterOption.GreaterThanOrEqual, filters["CreationTime"].Option);
            Assert.Equal(new DateTime(2020, 1, 31), filters["CreationTime"].Value);
            Assert.Equal(FilterOption.Equal, filters["ID"].Option);
            Assert.Equal(7, filters["ID"].Value);
            Assert.Equal(FilterOption.ContainsPattern, filters["DeviceGroup"].Option);
            // An unknown field name goes to the search key, operator and all.
            Assert.Equal("*color=red*", filters["SearchKey"].Value);
        }

        [Fact]
        public void UnclosedQuotesAndSpacedOperatorsAreParsed()
        {
            SearchConditionExpression result = null;
            // The parse runs on a background thread joined for at most 5 s. An endless loop on the
            // unclosed quote then fails the test instead of hanging the run, and the stuck thread
            // does not keep the process alive.
            var parse = new System.Threading.Thread(() => result = UserSearchConditionArgumentParser.Instance.Parse("name='it's")) { IsBackground = true };
            parse.Start();
            Assert.True(parse.Join(5000));
            // The unmatched leading quote stays in the value as typed.
            Assert.Equal("'it's", result.Filters.Single().Value);
            Assert.Equal("smith", UserSearchConditionArgumentParser.Instance.Parse("name   = smith").Filters.Single().Value);
        }

        [Fact]
        public void EmptyOrBlankSearchLinesAreRefused()
        {
            // Both an empty line and one of spaces only are refused with ArgumentException before
            // any filter is built.
            Assert.Throws<ArgumentException>(() => UserSearchConditionArgumentParser.Instance.Parse(""));
            var blank = Assert.Throws<ArgumentException>(() => DeviceSearchConditionArgumentParser.Instance.Parse("   "));
            Assert.Equal("No arguments found", blank.Message);
        }
    }
}
