/*
 * Evaluates JScript text by compiling a small JScript class in memory once per process and
 * creating one shared instance of it, whose constructor runs the script read from an embedded
 * resource. Each Evaluate call passes the expression through reflection to that instance's Eval
 * method. That method adds declarations of Erp, Erp.QS and Fn in front of the expression before
 * running it. Date results become DateTime, and exceptions become an error message.
 */
using System;
using Microsoft.JScript;
using System.CodeDom.Compiler;
using System.Reflection;

namespace Js
{
   public class Eval
   {
      private static object _evaluator = null;
      
      private static Type _evaluatorType = null;

      /// <summary>
      /// The constructor runs the given script with eval, so Fn must come from that script; every
      /// Eval call then sees Fn through this.Fn, along with new empty Erp and Erp.QS objects.
      /// </summary>
      private static readonly string _jscriptSource=
         @"package Evaluator
            {
               class Evaluator
               {
                  var Fn;
                  function Evaluator(script : String){                   
                    eval(script);
                    Fn.JScriptMode = true;
                  }

                  public function Eval(expr : String)
                  { 
                     expr=""var Erp={};\nErp.QS={};\nvar Fn=this.Fn;\n""+expr;
                     return eval(expr); 
                  }

               }
            }";
      
      static Eval()
      {
         // Compile JScript source given in _jscriptSource and create
         // the evaluator instance once for performance reasons.
         // This explicit block of code will create single 
         // instance of Evaluator. So constructors
         // and Fn.js compiled only once on first call.
         ICodeCompiler compiler = new JScriptCodeProvider().CreateCompiler();
         CompilerParameters cp = new CompilerParameters();
         cp.GenerateInMemory = true;
         CompilerResults results = compiler.CompileAssemblyFromSource(cp, _jscriptSource); 
         Assembly assembly = results.CompiledAssembly;            
         _evaluatorType = assembly.GetType("Evaluator.Evaluator");
         // Stays empty when the resource cannot be read, so the evaluator is then built from an
         // empty script.
         string fn = "";
         try
         {
            using (System.IO.Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("JsEval.Fn.js"))
            using( System.IO.StreamReader sr=new System.IO.StreamReader(s))
            {
               fn = sr.ReadToEnd();
            }

         }
         catch {} // Resource file not found (program corrupt!) -> no Fn.js
         // The placeholder becomes JScript rest-parameter syntax before the script is run.
         fn = fn.Replace("PARAMSARRAY","... arguments : Object[]");
         _evaluator = Activator.CreateInstance(_evaluatorType, new object[] { fn });
      }

      public object Evaluate(string JScript)
      {
         string s = "";
         // The error text is thrown away, so callers of this overload see a failure only as a null
         // result.
         return Evaluate(JScript, out s);
      }

      public object Evaluate(string JScript, out string error)
      {         
         object value = null;
         error = "";

         // Evaluate the JScript and return the errors if there is any.
         try 
         {
            value = _evaluatorType.InvokeMember("Eval", BindingFlags.InvokeMethod, 
               null, _evaluator, new object[] {JScript});
            // We need DateTime for .NET-compatibility
            try
            {
               // If the conversion fails, the exception is swallowed and the DateObject itself is
               // returned.
               if(value is DateObject)
               {               
                  value = Microsoft.JScript.Convert.CoerceT(value, typeof(DateTime), true);
               }
            }
            catch{}
         }
         catch(Exception ex)
         {
            // Here value stays null, so callers must check error to tell a failure apart from a
            // null result.
            error = ex.Message;
         }         
         return value;
      }

   }

}
