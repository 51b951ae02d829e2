using System;

namespace JsEvalExample
{
    /// <summary>
    /// Prints what Js.Eval returns for each expression on the command line.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            Js.Eval eval = new Js.Eval();
            foreach (string expr in args)
            {
                string error;
                object value = eval.Evaluate(expr, out error);
                Console.WriteLine(expr + " => " + (error != "" ? "error: " + error : value + " (" + (value == null ? "null" : value.GetType().Name) + ")"));
            }
        }
    }
}
