/*
 * Tests the naming helpers for types, methods and logger names, and the argument guards
 * ThrowIfNull and ThrowIfNullOrWhiteSpace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

namespace Enterprise.Diagnostics.Tests
{
    public class ExtensionsTests
    {
        [Fact]
        public void Naming()
        {
            // Generic arguments go in square brackets with their simple names, but a nested
            // generic argument keeps only its arity suffix.
            Assert.Equal("Dictionary[String,List`1]", typeof(Dictionary<string, List<int>>).NameFormatted());
            Assert.Equal("List`1", typeof(List<>).NameFormatted());
            // A logger's name is the full type name with the same bracketed argument names.
            Assert.Equal("System.Collections.Generic.List[Int32]", ((Logger)LogManager.GetLogger(typeof(List<int>))).LoggerName);
            Assert.Throws<ArgumentNullException>(() => LogManager.GetLogger((Type)null));

            MethodBase method = MethodBase.GetCurrentMethod();
            Assert.Equal("Naming()", method.GetMethodName());
            Assert.Equal(typeof(ExtensionsTests).FullName, method.GetMethodType());
            // GetMethodType gives the declaring type, and Dispose() is declared on Stream, not
            // MemoryStream.
            Assert.Equal("System.IO.Stream", typeof(MemoryStream).GetMethod("Dispose", Type.EmptyTypes).GetMethodType());
            Assert.Equal(".ctor()", typeof(ExtensionsTests).GetConstructor(Type.EmptyTypes).GetMethodName());
            // A null method gives an empty name instead of throwing.
            Assert.Equal("", ((MethodBase)null).GetMethodName());
        }

        [Fact]
        public void ArgumentChecks()
        {
            string value = "order";
            Assert.Same(value, value.ThrowIfNull("value"));
            Assert.Same(value, value.ThrowIfNullOrWhiteSpace("value"));

            string missing = null;
            Assert.Equal("missing", Assert.Throws<ArgumentNullException>(() => missing.ThrowIfNull("missing")).ParamName);
            // The optional message comes first in the exception message.
            Assert.StartsWith("is required", Assert.Throws<ArgumentNullException>(() => missing.ThrowIfNull("missing", "is required")).Message);
            Assert.Throws<ArgumentException>(() => " ".ThrowIfNullOrWhiteSpace("blank"));
            Assert.Throws<ArgumentException>(() => missing.ThrowIfNullOrWhiteSpace("missing"));
        }
    }
}
