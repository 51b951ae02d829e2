// Stand-in for Microsoft.JScript, which is part of .NET Framework but absent from Mono. Its
// compiler takes JScript .NET source made of an optional package and classes (fields,
// constructor, methods, ": String" annotations), builds a .NET type for each class with the same
// constructor and methods, and runs the method bodies in the Jint JavaScript interpreter inside
// "with (this)", so that fields resolve as in JScript .NET. Dates come back as DateObject.
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using Jint;
using Jint.Native;

namespace Microsoft.JScript
{
    public class JScriptCodeProvider : CodeDomProvider
    {
        [Obsolete]
        public override ICodeCompiler CreateCompiler() { return new JScriptCompiler(); }

        /// <summary>
        /// This stub cannot generate code and always throws NotSupportedException; the .NET
        /// Framework provider returns a JScript code generator.
        /// </summary>
        [Obsolete]
        public override ICodeGenerator CreateGenerator() { throw new NotSupportedException(); }
    }

    /// <summary>A JScript Date, as script methods return it.</summary>
    public class DateObject
    {
        internal DateObject(DateTime value) { Value = value; }
        internal DateTime Value { get; private set; }
    }

    public static class Convert
    {
        /// <summary>The DateTime of a script date; Js.Eval converts nothing else.</summary>
        public static object CoerceT(object value, Type t, bool explicitOK)
        {
            // Only a DateObject is unwrapped here: t and explicitOK are ignored and any other
            // value fails the cast, whereas the .NET Framework method converts values to the
            // requested type.
            return ((DateObject)value).Value;
        }
    }

    /// <summary>A class of the compiled source: its fields and functions.</summary>
    internal class ScriptClass
    {
        public string Name;
        /// <summary>The name without its package: the constructor's name.</summary>
        public string ShortName { get { return Name.Substring(Name.LastIndexOf('.') + 1); } }
        public List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
        public List<ScriptFunction> Functions = new List<ScriptFunction>();
    }

    internal class ScriptFunction
    {
        public string Name;
        public List<KeyValuePair<string, Type>> Parameters = new List<KeyValuePair<string, Type>>();
        public string Body;
    }

    /// <summary>
    /// Base of the compiled classes: each instance holds a Jint engine and the script object that
    /// stands for "this".
    /// </summary>
    public abstract class JScriptClass
    {
        internal static readonly Dictionary<string, ScriptClass> Classes = new Dictionary<string, ScriptClass>();
        private readonly Engine engine = new Engine();
        private readonly JsValue self;

        protected JScriptClass(string className, object[] args)
        {
            ScriptClass cls = Classes[className];
            engine.Execute("var __this = {};");
            self = engine.GetValue("__this");
            foreach (KeyValuePair<string, string> field in cls.Fields)
            {
                engine.Execute("__this['" + field.Key + "'] = " + (field.Value ?? "undefined") + ";");
            }
            foreach (ScriptFunction fn in cls.Functions)
            {
                string parameters = string.Join(", ", fn.Parameters.ConvertAll(p => p.Key));
                engine.Execute("__this['" + fn.Name + "'] = function(" + parameters + ") { with (this) {\n" + fn.Body + "\n} };");
            }
            if (cls.Functions.Exists(f => f.Name == cls.ShortName)) Invoke(cls.ShortName, args);
        }

        protected object Invoke(string name, object[] args)
        {
            JsValue[] values = Array.ConvertAll(args, a => JsValue.FromObject(engine, a));
            JsValue result = self.AsObject().Get(name).Invoke(self, values);
            object value = result.ToObject();
            return value is DateTime ? new DateObject(((DateTime)value).ToLocalTime()) : value;
        }
    }

    internal class JScriptCompiler : ICodeCompiler
    {
        private static int assemblyCount;

        public CompilerResults CompileAssemblyFromSource(CompilerParameters options, string source)
        {
            // Options other than TempFiles are ignored, and source this parser cannot read throws
            // FormatException instead of being reported in the results' Errors as the .NET
            // Framework compiler does.
            CompilerResults results = new CompilerResults(options.TempFiles);
            results.CompiledAssembly = Build(Parse(source));
            return results;
        }

        /// <summary>Splits the source into packages, classes, fields and functions.</summary>
        private static List<ScriptClass> Parse(string source)
        {
            List<ScriptClass> classes = new List<ScriptClass>();
            int pos = 0;
            ParseBlock(source, ref pos, string.Empty, classes);
            return classes;
        }

        private static readonly Regex Header = new Regex(@"\G\s*(?:(?:public|private|protected|internal|static|final|abstract|override)\s+)*(package|class|var|function)\s+([\w.]+)");

        private static void ParseBlock(string src, ref int pos, string ns, List<ScriptClass> classes)
        {
            while (true)
            {
                Match m = Header.Match(src, pos);
                if (!m.Success)
                {
                    if (src.Substring(pos).Trim().TrimStart('}').Trim().Length == 0 || src.Substring(pos).TrimStart().StartsWith("}")) return;
                    throw new FormatException("Unexpected text at " + pos + ".");
                }
                pos = m.Index + m.Length;
                string name = m.Groups[2].Value;
                if (m.Groups[1].Value == "package")
                {
                    pos = src.IndexOf('{', pos) + 1;
                    ParseBlock(src, ref pos, name + ".", classes);
                    pos = src.IndexOf('}', pos) + 1;
                }
                else if (m.Groups[1].Value == "class")
                {
                    ScriptClass cls = new ScriptClass { Name = ns + name };
                    int start = src.IndexOf('{', pos) + 1;
                    int end = MatchingBrace(src, start - 1);
                    ParseMembers(src.Substring(start, end - start), cls);
                    classes.Add(cls);
                    pos = end + 1;
                }
                else
                {
                    throw new FormatException("Only classes are supported outside a class.");
                }
            }
        }

        private static void ParseMembers(string body, ScriptClass cls)
        {
            int pos = 0;
            while (true)
            {
                Match m = Header.Match(body, pos);
                if (!m.Success)
                {
                    if (body.Substring(pos).Trim().Length == 0) return;
                    throw new FormatException("Unexpected text in class " + cls.Name + ".");
                }
                pos = m.Index + m.Length;
                string name = m.Groups[2].Value;
                if (m.Groups[1].Value == "var")
                {
                    int end = body.IndexOf(';', pos);
                    string rest = body.Substring(pos, end - pos);
                    int eq = rest.IndexOf('=');
                    cls.Fields.Add(new KeyValuePair<string, string>(name, eq < 0 ? null : rest.Substring(eq + 1).Trim()));
                    pos = end + 1;
                }
                else if (m.Groups[1].Value == "function")
                {
                    ScriptFunction fn = new ScriptFunction { Name = name };
                    int open = body.IndexOf('(', pos), close = body.IndexOf(')', open);
                    foreach (string p in body.Substring(open + 1, close - open - 1).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] parts = p.Split(':');
                        fn.Parameters.Add(new KeyValuePair<string, Type>(parts[0].Trim(), parts.Length > 1 && parts[1].Trim() == "String" ? typeof(string) : typeof(object)));
                    }
                    int start = body.IndexOf('{', close) + 1;
                    int end = MatchingBrace(body, start - 1);
                    fn.Body = body.Substring(start, end - start);
                    cls.Functions.Add(fn);
                    pos = end + 1;
                }
                else
                {
                    throw new FormatException("Nested " + m.Groups[1].Value + " in class " + cls.Name + ".");
                }
            }
        }

        /// <summary>The index of the brace that closes the one at open, past strings and comments.</summary>
        private static int MatchingBrace(string src, int open)
        {
            int depth = 0;
            for (int i = open; i < src.Length; i++)
            {
                char c = src[i];
                if (c == '"' || c == '\'')
                {
                    for (i++; i < src.Length && src[i] != c; i++) if (src[i] == '\\') i++;
                }
                else if (c == '/' && i + 1 < src.Length && src[i + 1] == '/') i = src.IndexOf('\n', i) < 0 ? src.Length : src.IndexOf('\n', i);
                else if (c == '/' && i + 1 < src.Length && src[i + 1] == '*') i = src.IndexOf("*/", i + 2) + 1;
                else if (c == '{') depth++;
                else if (c == '}' && --depth == 0) return i;
            }
            throw new FormatException("Missing '}'.");
        }

        /// <summary>Emits a type per class whose constructor and methods call into JScriptClass.</summary>
        private static Assembly Build(List<ScriptClass> classes)
        {
            AssemblyName an = new AssemblyName("JScriptAssembly" + System.Threading.Interlocked.Increment(ref assemblyCount));
            AssemblyBuilder ab = AppDomain.CurrentDomain.DefineDynamicAssembly(an, AssemblyBuilderAccess.Run);
            ModuleBuilder mb = ab.DefineDynamicModule(an.Name);
            ConstructorInfo baseCtor = typeof(JScriptClass).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(string), typeof(object[]) }, null);
            MethodInfo invoke = typeof(JScriptClass).GetMethod("Invoke", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (ScriptClass cls in classes)
            {
                lock (JScriptClass.Classes) JScriptClass.Classes[an.Name + ":" + cls.Name] = cls;
                // The emitted class gets no .NET fields: its vars live only on the script object,
                // whereas JScript .NET emits them as fields of the class.
                TypeBuilder tb = mb.DefineType(cls.Name, TypeAttributes.Public | TypeAttributes.Class, typeof(JScriptClass));
                ScriptFunction ctor = cls.Functions.Find(f => f.Name == cls.ShortName) ?? new ScriptFunction { Name = cls.ShortName };
                ILGenerator il = tb.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, ctor.Parameters.ConvertAll(p => p.Value).ToArray()).GetILGenerator();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldstr, an.Name + ":" + cls.Name);
                EmitArguments(il, ctor.Parameters);
                il.Emit(OpCodes.Call, baseCtor);
                il.Emit(OpCodes.Ret);
                foreach (ScriptFunction fn in cls.Functions)
                {
                    if (fn == ctor) continue;
                    // Every method returns object, and a parameter is typed string only when
                    // annotated ": String", object otherwise; the .NET Framework compiler emits
                    // the declared types.
                    il = tb.DefineMethod(fn.Name, MethodAttributes.Public, typeof(object), fn.Parameters.ConvertAll(p => p.Value).ToArray()).GetILGenerator();
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldstr, fn.Name);
                    EmitArguments(il, fn.Parameters);
                    il.Emit(OpCodes.Call, invoke);
                    il.Emit(OpCodes.Ret);
                }
                tb.CreateType();
            }
            return ab;
        }

        /// <summary>Pushes the method's arguments as an object[].</summary>
        private static void EmitArguments(ILGenerator il, List<KeyValuePair<string, Type>> parameters)
        {
            il.Emit(OpCodes.Ldc_I4, parameters.Count);
            il.Emit(OpCodes.Newarr, typeof(object));
            for (int i = 0; i < parameters.Count; i++)
            {
                il.Emit(OpCodes.Dup);
                il.Emit(OpCodes.Ldc_I4, i);
                il.Emit(OpCodes.Ldarg, i + 1);
                il.Emit(OpCodes.Stelem_Ref);
            }
        }

        /// <summary>
        /// The DOM, file and batch forms all throw NotSupportedException in this stub; only a
        /// single source string compiles.
        /// </summary>
        public CompilerResults CompileAssemblyFromDom(CompilerParameters options, CodeCompileUnit compilationUnit) { throw new NotSupportedException(); }
        public CompilerResults CompileAssemblyFromFile(CompilerParameters options, string fileName) { throw new NotSupportedException(); }
        public CompilerResults CompileAssemblyFromDomBatch(CompilerParameters options, CodeCompileUnit[] compilationUnits) { throw new NotSupportedException(); }
        public CompilerResults CompileAssemblyFromFileBatch(CompilerParameters options, string[] fileNames) { throw new NotSupportedException(); }
        public CompilerResults CompileAssemblyFromSourceBatch(CompilerParameters options, string[] sources) { throw new NotSupportedException(); }
    }
}
