/*
 * Checks that Parse<T> returns the parsed value when the text parses and the type's default
 * otherwise (0 for int, null for string), and that the function overload returns whatever the
 * function makes.
 */
using System;
using ItsATrap.Helpers.Extensions;
using Xunit;

namespace ItsATrap.Tests
{
    public class ParserTests
    {
        [Fact]
        public void ParseUsesTryParseElseDefault()
        {
            Guid id = Guid.NewGuid();
            Assert.Equal(2525, "2525".Parse<int>());
            Assert.Equal(id, id.ToString().Parse<Guid>());
            Assert.Equal(0, "abc".Parse<int>());
            Assert.Null("abc".Parse<string>());
        }

        [Fact]
        public void ParseWithFunctionReturnsWhatItMakes()
        {
            Assert.Equal(3, "abc".Parse(s => s.Length));
        }
    }
}
