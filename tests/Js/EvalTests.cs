/*
 * Checks the Js.Eval evaluator: arithmetic and strings, Fn properties that carry over to new
 * evaluators, script dates returned as DateTime, and errors returned through the out message.
 */
using System;
using Xunit;

namespace BackEnd.Tests.Js
{
    public class EvalTests
    {
        [Fact]
        public void EvaluatesValuesAndDatesInOneEvaluator()
        {
            var first = new global::Js.Eval();
            string error;
            Assert.Equal(7.0, first.Evaluate("1 + 2 * 3", out error));
            Assert.Equal("", error);
            Assert.Equal("ab", new global::Js.Eval().Evaluate("'a' + 'b'"));
            Assert.Equal(true, first.Evaluate("Fn.JScriptMode"));

            first.Evaluate("Fn.rate = 4");
            // Fn.rate was set through the first evaluator and is read by a new one, so Fn state is
            // shared across instances.
            Assert.Equal(8.0, new global::Js.Eval().Evaluate("Fn.rate * 2"));

            object date = first.Evaluate("new Date(2020, 0, 2)", out error);
            Assert.Equal(new DateTime(2020, 1, 2), Assert.IsType<DateTime>(date));
        }

        [Fact]
        public void AScriptErrorGivesNoValueAndAMessage()
        {
            string error;
            // An undefined name gives null and a non-empty out message instead of throwing.
            Assert.Null(new global::Js.Eval().Evaluate("undefinedName.x", out error));
            Assert.NotEqual("", error);
        }
    }
}
