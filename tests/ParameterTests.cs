/*
 * Tests cover how ParameterHelper.GetParameter turns a Parameter XML element and an optional
 * name-to-value dictionary into a parameter object, and how SampleParser reads parameter
 * definitions and loads values into a BatchInputProcessInfo. Get wraps the child markup in a
 * Parameter element named P and keys its single value under the same name. ValueOf reads Value by
 * reflection because the parameter's generic type differs per kind.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using AlneDex.BatchInput.Common.Interfaces;
using AlneDex.BatchInput.Common.Parameters;
using AlneDex.BatchInput.Common.Process;
using AlneDex.BatchInput.Example;
using Xunit;

namespace AlneDex.BatchInput.Common.Tests
{
    public class ParameterTests
    {
        private static IBatchInputParameter Get(string kind, object value)
        {
            // A null value gives a null dictionary rather than an empty one, so callers exercise
            // the path where no values are supplied at all.
            var parameters = value == null ? null : new Dictionary<string, object> { { "P", value } };
            return ParameterHelper.GetParameter(parameters, XElement.Parse("<Parameter Name='P'>" + kind + "</Parameter>"));
        }

        private static object ValueOf(IBatchInputParameter parameter)
        {
            // IBatchInputParameter exposes no Value, so the property is looked up on the runtime
            // type.
            return parameter.GetType().GetProperty("Value").GetValue(parameter);
        }

        [Fact]
        public void MarkerKindsCarryOnlyTheirNameAndAnUnknownKindGivesNull()
        {
            Assert.Equal("P", Assert.IsType<UserCodeBatchInputParameter>(Get("<UserCodeParameter/>", null)).Name);
            Assert.IsType<CompanyCodeBatchInputParameter>(Get("<CompanyCodeParameter/>", null));
            // An unrecognised child element yields null instead of throwing.
            Assert.Null(Get("<Other/>", null));
        }

        /// <summary>
        /// Assert.Equal compares boxed values, so each expected value must have the exact type:
        /// (short)3, 7L and 2.5f cannot be written as plain 3, 7 or 2.5. NIEId maps to long, and
        /// Float and Single both map to float.
        /// </summary>
        [Theory]
        [InlineData("String", "x", "x")]
        [InlineData("Bool", "true", true)]
        [InlineData("Short", "3", (short)3)]
        [InlineData("Int", "42", 42)]
        [InlineData("Long", "7", 7L)]
        [InlineData("NIEId", "7", 7L)]
        [InlineData("Float", "2.5", 2.5f)]
        [InlineData("Single", "2.5", 2.5f)]
        [InlineData("Double", "2.5", 2.5)]
        public void TypeKindsParseStringValues(string type, string text, object expected)
        {
            Assert.Equal(expected, ValueOf(Get("<Type><" + type + "/></Type>", text)));
        }

        [Fact]
        public void TypeKindsTakeTypedValuesAndStringsOfTheOtherTypes()
        {
            var guid = Guid.NewGuid();
            var date = new DateTime(2024, 3, 5, 14, 30, 0);
            Assert.Equal(42, ValueOf(Get("<Type><Int/></Type>", 42)));
            // Decimal, Guid and DateTime cannot be attribute arguments, so they are checked here
            // instead of in the theory.
            Assert.Equal(1.5m, ValueOf(Get("<Type><Decimal/></Type>", 1.5m)));
            // The string is formatted with the current culture, so the test passes whatever
            // decimal separator that culture uses.
            Assert.Equal(1.5m, ValueOf(Get("<Type><Decimal/></Type>", 1.5m.ToString(CultureInfo.CurrentCulture))));
            Assert.Equal(guid, ValueOf(Get("<Type><Guid/></Type>", guid.ToString())));
            Assert.Equal(date, ValueOf(Get("<Type><DateTime/></Type>", date)));
            // The date has no fractional seconds, which the culture's default string form would
            // drop.
            Assert.Equal(date, ValueOf(Get("<Type><DateTime/></Type>", date.ToString(CultureInfo.CurrentCulture))));
        }

        [Fact]
        public void DefinitionWithoutValuesKeepsTheDefault()
        {
            // With no dictionary, Value stays default(long), which is 0.
            Assert.Equal(0L, ValueOf(Get("<Type><Long/></Type>", null)));
        }

        [Fact]
        public void UnsupportedTypeThrows()
        {
            var error = Assert.Throws<ArgumentException>(() => Get("<Type><Byte/></Type>", "1"));
            // The message names the unsupported element, here Byte.
            Assert.Equal("Unsupported parameter type: Byte.", error.Message);
        }

        /// <summary>
        /// Company is a marker kind and Batch is a string type; the check at 86 relies on this
        /// order.
        /// </summary>
        private const string WithParameters =
            "<BatchInput><Parameters><Parameter Name='Company'><CompanyCodeParameter/></Parameter>"
            + "<Parameter Name='Batch'><Type><String/></Type></Parameter></Parameters><ContextList/><Flow/></BatchInput>";

        [Fact]
        public void GetParametersListsTheDefinitionsOrNullWithoutParametersElement()
        {
            var parser = new SampleParser();
            List<IBatchInputParameter> definitions = parser.GetParameters(WithParameters, null);

            Assert.Equal(new[] { "Company", "Batch" }, definitions.ConvertAll(parameter => parameter.Name));
            // Only definitions are read, so the string parameter keeps its null default.
            Assert.Null(((BatchInputParameter<string>)definitions[1]).Value);
            // A document without a Parameters element gives null, not an empty list.
            Assert.Null(parser.GetParameters("<BatchInput><ContextList/></BatchInput>", null));
        }

        [Fact]
        public void ParameterValuesReachTheProcessInfoAndAreRequired()
        {
            var parser = new SampleParser();
            BatchInputProcessInfo info = TestRun.NewInfo(TestRun.NewCompany());
            parser.LoadBatchInputXmlString(WithParameters, new Dictionary<string, object> { { "Batch", "B-1" } }, info);

            Assert.Equal("B-1", ((BatchInputParameter<string>)info.CurrentParameters["Batch"]).Value);
            Assert.IsType<CompanyCodeBatchInputParameter>(info.CurrentParameters["Company"]);

            // Without a value for Batch, loading throws.
            var error = Assert.Throws<ArgumentException>(() => parser.LoadBatchInputXmlString(WithParameters, null, TestRun.NewInfo(TestRun.NewCompany())));
            Assert.Equal("Missing parameters.", error.Message);
            // An empty Parameters element with no values loads without throwing; reaching the end
            // of the test is the check.
            parser.LoadBatchInputXmlString("<BatchInput><Parameters/><ContextList/></BatchInput>", null, TestRun.NewInfo(TestRun.NewCompany()));
        }

        [Fact]
        public void ProcessInfoKeepsTheUserAndCompanyCodes()
        {
            // The constructor takes the company code first and the user code second.
            var info = new BatchInputProcessInfo("C9", "U9", null);

            Assert.Equal("U9", info.UserCode);
            Assert.Equal("C9", info.CompanyCode);
        }
    }
}
