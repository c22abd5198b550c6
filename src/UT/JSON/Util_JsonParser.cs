/*
 * Generates C# source for a JSON loader by reflecting over types in the editor. parse_pre empties
 * the output file and writes the opening of class UT.JSON.Loader. Each parsetype call then appends
 * one static Parse(Hashtable, out T) overload, built by parsevalue and parsearray from T's public
 * fields and writable properties. parse_post appends the closing braces, so the calls must come in
 * that order for the output to compile.
 */
using System.IO;
using System.Collections;
using System;
using UnityEngine;

namespace UT.JSON
{
    public class Tools
    {
        public static void CodeGenerate()
        {
        }
    }

    public class Analyzer
    {
        /// <summary>
        /// Every write goes to this path: parse_pre overwrites it, while parsetype and parse_post
        /// append to it.
        /// </summary>
        private static string output = "./Assets/Scripts/Common/Util_JsonDataLoader.cs";
        private static string parse;

        /// <summary>
        /// Appends one generated statement that assigns obj.&lt;_name&gt; from _h["_name"], with
        /// the form chosen by type. For an int named hp it appends obj.hp = (_h["hp"] == null) ? 0
        /// : System.Int32.Parse(_h["hp"].ToString()); because Type.ToString yields the full name. A
        /// missing key gives null, false or 0.
        /// </summary>
        private static void parsevalue(string _name, System.Type _t, ref string _parse)
        {
			// Each generator step returns at once outside the editor, so a player build writes
			// nothing.
			if(!UnityEngine.Application.isEditor) return;
			
            // string and object are classes too, so they must be tested before the IsClass branch
            // or they would get a recursive Parse call.
            if (_t == typeof(string))
            {
                _parse += "\tobj." + _name + " = (_h[\"" + _name + "\"] == null) ? null : (" + _t + ")_h[\"" + _name + "\"];\r\n";
            }
            else if (_t == typeof(object))
            {
                _parse += "\tobj." + _name + " = (_h[\"" + _name + "\"] == null) ? null : (object)_h[\"" + _name + "\"];\r\n";
            }
            else if (_t == typeof(bool))
            {
                _parse += "\tobj." + _name + " = (_h[\"" + _name + "\"] == null) ? false : " + _t + ".Parse(_h[\"" + _name + "\"].ToString());\r\n";
            }
            else if(_t == typeof(float) || _t == typeof(double) || _t == typeof(short) || _t == typeof(int) || _t == typeof(long))
            {
                _parse += "\tobj." + _name + " = (_h[\"" + _name + "\"] == null) ? 0 : " + _t + ".Parse(_h[\"" + _name + "\"].ToString());\r\n";
            }
			else if(IsNullable(_t))
			{
				Type[] nullableArgs = _t.GetGenericArguments();
				if(1 == nullableArgs.Length)
				{
					Type type = nullableArgs[0];
					if(type == typeof(float) || type == typeof(double) || type == typeof(bool) || type == typeof(short) || type == typeof(int) || type == typeof(long))
				    {
						// Emits a TryParse block rather than Parse, so a value that fails to parse
						// leaves the member null instead of throwing; for an int? named lv the
						// temporary is declared as System.Int32 val_lv.
						_parse += "\tif (null==_h[\"" + _name +"\"]) {\r\n";
						_parse += "\t\tobj." + _name + " = null;\r\n";
						_parse += "\t} else {\r\n";
						_parse += "\t\t" + type + " val_" + _name + ";\r\n";
						_parse += "\t\tif (" + type + ".TryParse(_h[\"" + _name + "\"].ToString(), out val_" + _name + ")) {\r\n";
						_parse += "\t\t\tobj." + _name + " = val_" + _name + ";\r\n";
						_parse += "\t\t} else {\r\n";
						_parse += "\t\t\tobj." + _name + " = null;\r\n";
						_parse += "\t\t}\r\n";
						_parse += "\t}\r\n";
						
					}
					else
					{
						if(DebugHelper.enableLog) Debug.LogError("Unknown11 " + _t);	
					}	
				}
				else
				{
					if(DebugHelper.enableLog) Debug.LogError("Unknown12 " + _t);
				}
			}
            else if(_t.IsClass)
            {
                // Type.ToString writes a nested type as Outer+Inner, which is not valid C#, so a
                // nested type is written as DeclaringType.Name plus "." plus Name.
                string strName = _t.DeclaringType == null ? "" + _t : _t.DeclaringType.Name + "." + _t.Name;
                // The call resolves to the Parse overload matching the out variable's type, so the
                // generated Loader compiles only if that class also went through parsetype.
                _parse += "\tif(_h[\"" + _name + "\"] == null) obj." + _name + " = null; else { " + strName + " tmp_" + _name + "; Parse((Hashtable)_h[\"" + _name + "\"], out tmp_" + _name + "); obj." + _name + " = tmp_" + _name + "; }\r\n";
            }
            else
            {
				if(DebugHelper.enableLog) Debug.LogError("Unknown13 " + _t);	
            }
        }
		
		/// <summary>
		/// For arrays, emits a null check, a cast of the hashtable value to object[], a typed array
		/// of the same length and a loop that casts strings, Parses primitives from ToString or
		/// calls the nested Parse. Because of the cast, the decoder must store JSON arrays as
		/// object[].
		/// </summary>
		private static void parsearray(string _name, Type _t, ref string _parse)
		{
			if(!UnityEngine.Application.isEditor) return;
			
			Type elemType = null;
			if(_t.HasElementType)
			{
				elemType = _t.GetElementType();
				_parse += "\tif (_h[\"" + _name + "\"] == null) {\r\n";
				_parse += "\t\tobj." + _name + " = null;\r\n";
				_parse += "\t} else {\r\n";
				_parse += "\t\tobject [] arr_" + _name + " = (object [])_h[\"" + _name + "\"];\r\n";
				string strName = elemType.DeclaringType == null ? "" + elemType : elemType.DeclaringType.Name + "." + elemType.Name;
				_parse += "\t\tobj." + _name + " = new " + strName + "[arr_" + _name + ".Length];\r\n";
				_parse += "\t\tfor(int i=0;i<arr_" + _name + ".Length;i++) {\r\n";
				if(elemType == typeof(string))
				{
					_parse += "\t\t\tobj." + _name + "[i] = (" + elemType + ")arr_" + _name + "[i];\r\n";	
				}
				else if(elemType == typeof(float) || elemType == typeof(double) || elemType == typeof(bool) || elemType == typeof(short) || elemType == typeof(int) || elemType == typeof(long))
				{
					_parse += "\t\t\tobj." + _name + "[i] = " + elemType + ".Parse(arr_" + _name + "[i].ToString());\r\n";
				}
				else
				{
					_parse += "\t\t\tParse((Hashtable)arr_" + _name + "[i], out obj." + _name + "[i]);\r\n";
				}
				_parse += "\t\t}\r\n";
				_parse += "\t}\r\n";	
			}
			else if(_t.IsGenericType)
            {
                // Generic collections emit no code; only the element type is logged, and it stays
                // null unless there is exactly one type argument.
                Type[] genericArgs = _t.GetGenericArguments();
                if (genericArgs.Length == 1)
                {
					elemType = genericArgs[0];
                }				
				
				if(DebugHelper.enableLog) Debug.LogError("Unknown22 " + elemType);
            }
			else
			{
				if(DebugHelper.enableLog) Debug.LogError("Unknown23");
			}
		}

        /// <summary>
        /// Must run first: opening the writer with append false empties the file before the header
        /// is written.
        /// </summary>
        public static void parse_pre()
        {
			if(!UnityEngine.Application.isEditor) return;
			
            string strPreData = "using UnityEngine;\r\n";
            strPreData += "using System.Collections;\r\n\r\n";
            strPreData += "namespace UT {\r\n\tnamespace JSON {\r\n\t\tpublic class Loader {\r\n\r\n\r\n";

            using (StreamWriter outfile = new StreamWriter(output, false))
            {
                outfile.Write(strPreData);
            }
        }

        public static void parse_post()
        {
			if(!UnityEngine.Application.isEditor) return;
			
            string strPostTest = "\r\n\r\n\t\t}\r\n\t}\r\n}";

            using (StreamWriter outfile = new StreamWriter(output, true))
            {
                outfile.Write(strPostTest);
            }
        }

        public static void parsetype(Type[] types)
        {
            foreach(Type t in types)
            {
                parsetype(t);
            }
        }

        public static void parsetype(Type _t)
        {
			if(!UnityEngine.Application.isEditor) return;
			
            string strType = _t.DeclaringType == null ? _t.FullName : _t.DeclaringType.Name + "." + _t.Name;
            string strPostTest = "//----- " + strType + " Loader - Auto Generated by Dalbedex -------------------------------\r\n";
            strPostTest += "static public void Parse(Hashtable _h, out " + strType + " obj)\r\n{\r\n";
            // In the generated method a null hashtable yields a null object; otherwise new
            // requires a public parameterless constructor.
            strPostTest += "\tif(_h == null) { obj = null; return; }\r\n";
            strPostTest += "\tobj = new " + strType + "();\r\n";

           // Only public instance fields are read, and those marked NonSerialized or starting with
           // a double underscore are left out.
           foreach (System.Reflection.FieldInfo f in _t.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
           {
               if (f.IsNotSerialized)
                   continue;
               
               if(f.Name.StartsWith("__"))
               		continue;
               
               // Nullable<T> is generic as well, but it is excluded here so that parsevalue can
               // emit its TryParse block.
               if(f.FieldType.IsArray || (f.FieldType.IsGenericType && !IsNullable(f.FieldType)))
               {
                    parsearray(f.Name, f.FieldType, ref strPostTest);
               }
               else
               {   
                    parsevalue(f.Name, f.FieldType, ref strPostTest);
               }
           }
           
           // GetProperties with no flags returns public instance and static properties. Unlike
           // fields, only array properties go to parsearray, so a generic property type reaches
           // parsevalue.
           foreach (System.Reflection.PropertyInfo f in _t.GetProperties())
           {
               if (!f.CanWrite)
               {
                   if(DebugHelper.enableLog) Debug.LogWarning(f.Name + " : " + f.PropertyType);
                   continue;
               }

               if (f.PropertyType.IsArray)
               {
                    parsearray(f.Name, f.PropertyType, ref strPostTest);
               }
               else
               {
                   parsevalue(f.Name, f.PropertyType, ref strPostTest);
               }
           }
            strPostTest += "}\r\n";
            
            using (StreamWriter outfile = new StreamWriter(output, true))
            {
                outfile.Write(strPostTest);
            }
            if(DebugHelper.enableLog) Debug.Log(strPostTest);
        }
        
		private static bool IsNullable(Type type)
		{
			return type.IsGenericType && typeof(Nullable<>) == type.GetGenericTypeDefinition();
		}
    }
}
