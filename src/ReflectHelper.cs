/*
 * Loads plugin types and native library exports by name and calls them. CreateInstanceClass,
 * CreateInstance and CreateType resolve a type in this order: Type.GetType, then an assembly file
 * under CommonString.ReflectPathDirectory, then Assembly.Load. Each failure is wrapped in an
 * exception whose text starts with a caption from Language.Instance.Caption. InvokeMethod runs a
 * named method on one instance per type, kept in a static cache. Each ExternalFunctionCall method
 * loads a DLL and binds an export through GetFunction, passes strings as UTF-8 buffers and decodes
 * the UTF-8 result. It then releases the result through the library's FreeString export when one
 * exists, and unloads the library.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using JsonConfig;
using SYDATO.Import.Log;
using System.Diagnostics;

namespace SYDATO.Import.Common
{
    public class ReflectHelper
    {
        /// <summary>
        /// 用于存储已经创建的对象实例
        /// </summary>
        static Dictionary<Type, Object> cache = new Dictionary<Type, object>();

        /// <summary>
        /// Win32 imports used by GetFunction and the ExternalFunctionCall methods; LoadLibrary
        /// returns IntPtr.Zero on failure, and GetFunction checks for that before any other call.
        /// </summary>
        [DllImport("Kernel32", EntryPoint = "LoadLibrary")]
        public static extern IntPtr LoadLibrary(string DllName);

        /// <summary>
        /// Returns IntPtr.Zero when the module has no export of that name; GetFunction and the
        /// FreeString lookups both test for that value.
        /// </summary>
        [DllImport("Kernel32", EntryPoint = "GetProcAddress")]
        public static extern IntPtr GetProcAddress(IntPtr handle, string funcName);

        /// <summary>
        /// Unloads a module handle; each ExternalFunctionCall method calls it on its normal return
        /// paths, after it has finished with the bound export and any FreeString call.
        /// </summary>
        [DllImport("Kernel32", EntryPoint = "FreeLibrary")]
        public static extern IntPtr FreeLibrary(IntPtr handle);

        /// <summary>
        /// Read by GetLastErrorMessage to add system error text to load and export-lookup failures.
        /// </summary>
        [DllImport("Kernel32", EntryPoint = "GetLastError")]
        public static extern int GetLastError();

        /// <summary>
        /// Called only by GetSysErrorMsg, which receives the message text through the ref string
        /// buffer.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "FormatMessage")]
        private static extern int FormatMessage(int flag, ref IntPtr source, int msgid, int langid, ref string buf, int size, ref IntPtr arg);

        /// <summary>
        /// Signature bound by ExternalFunctionCall: a UTF-8 input pointer and its byte count go in,
        /// a result pointer comes back, and its byte length is written through _resultLen. None of
        /// these delegates carries an UnmanagedFunctionPointer attribute, so each export must use
        /// the platform default calling convention.
        /// </summary>
        public delegate IntPtr ExternalFunction(IntPtr parameter, int _parameterLen, ref IntPtr _resultLen);

        /// <summary>
        /// Signature for ExternalFunctionCall4: no length comes back, so the returned buffer has to
        /// end in a zero byte for the caller to find its size.
        /// </summary>
        public delegate IntPtr ExternalFunction4(IntPtr parameter, int _parameterLen);
        /// <summary>
        /// Signature for ExternalFunctionCallP2: two UTF-8 inputs, each followed by its byte count,
        /// with the result length written through _resultLen.
        /// </summary>
        public delegate IntPtr ExternalFunctionP2(IntPtr parameter, int _parameterLen, IntPtr parameter2, int _parameter2Len, ref IntPtr _resultLen);

        /// <summary>
        /// Signature for ExternalFunctionCallP3: three UTF-8 inputs; the export returns nothing and
        /// instead writes the result pointer into parameter4 and its byte length into
        /// _parameter4Len.
        /// </summary>
        public delegate void ExternalFunctionP3(
            IntPtr parameter,
            int _parameterLen,
            IntPtr parameter2,
            int _parameter2Len,
            IntPtr parameter3,
            int _parameter3Len,
            ref IntPtr parameter4,
            ref IntPtr _parameter4Len
        );

        /// <summary>
        /// Signature of the optional FreeString export, which releases a result buffer handed out
        /// by the same library.
        /// </summary>
        public delegate IntPtr Freestring(IntPtr parameter);

        /// <summary>
        /// 创建程序集实例对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fullName">命名空间.类名</param>
        /// <param name="assemblyPath">程序集(可以是 程序集路径也可以是 程序集名称)</param>
        /// <returns></returns>
        public static T CreateInstanceClass<T>(string fullName, string assemblyPath)
        {
            // Resource keys passed to Language.Instance.Caption; the value returned for each key
            // begins the matching exception message, followed by the name involved.
            string Loading_assembly_failed = "Loading_assembly_failed";
            string Failure_to_instantiate_objects = "Failure_to_instantiate_objects";

            Type ObjType = null;
            Assembly assembly = null;

            // Type.GetType finds types in this assembly or the core library, or anywhere by
            // assembly-qualified name. A hit skips all loading and goes straight to instantiation.
            ObjType = System.Type.GetType(fullName);
            if (ObjType == null)
            {
                try
                {
                    string tmpassemblyPath;

                    // Builds the file name: "Plugin" becomes "Plugin.dll", while "Plugin.DLL" is
                    // kept because the check ignores case. A null assemblyPath throws here and
                    // drops into the outer catch.
                    if (assemblyPath.EndsWith("dll", StringComparison.OrdinalIgnoreCase))
                    {
                        tmpassemblyPath = assemblyPath;
                    }
                    else
                    {
                        tmpassemblyPath = assemblyPath + ".dll";
                    }
                    // Path.Combine returns tmpassemblyPath unchanged when it is rooted, so an
                    // absolute assemblyPath bypasses ReflectPathDirectory.
                    string FilePath = System.IO.Path.Combine(CommonString.ReflectPathDirectory, tmpassemblyPath);
                    if (System.IO.File.Exists(FilePath))
                    {
                        // A file found in the plugin directory is preferred; loading by name is
                        // used only when no such file exists or this step throws.
                        assembly = System.Reflection.Assembly.LoadFrom(FilePath);
                    }
                    else
                    {
                        try
                        {
                            // Falls back to loading by display name with the original
                            // assemblyPath, without the appended extension.
                            assembly = Assembly.Load(assemblyPath);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(Language.Instance.Caption(Loading_assembly_failed) + assemblyPath, ex);
                        }
                    }
                }
                catch
                {
                    // Any failure above, including the wrapped exception from the inner
                    // Assembly.Load, lands here and is retried once; a second failure is the
                    // exception the caller sees.
                    try
                    {
                        assembly = Assembly.Load(assemblyPath);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(Language.Instance.Caption(Loading_assembly_failed) + assemblyPath, ex);
                    }
                }


                if (assembly == null)
                {
                    throw new Exception(Language.Instance.Caption(Loading_assembly_failed));
                }


                try
                {
                    // Assembly.GetType(string) returns null instead of throwing for an unknown
                    // name, so a missing type is reported by the null check below.
                    ObjType = assembly.GetType(fullName);
                }
                catch (Exception ex)
                {
                    throw new Exception(Language.Instance.Caption(Loading_assembly_failed) + fullName, ex);
                }
            }

            if (ObjType == null)
            {
                throw new Exception(Language.Instance.Caption(Loading_assembly_failed) + fullName);
            }

            object assemblyIns = null;
            try
            {
                // Activator.CreateInstance needs a public parameterless constructor. A missing
                // constructor, or an exception inside it, becomes Failure_to_instantiate_objects
                // with the cause as inner exception.
                assemblyIns = Activator.CreateInstance(ObjType);
            }
            catch (Exception ex)
            {
                throw new Exception(Language.Instance.Caption(Failure_to_instantiate_objects), ex);
            }

            // The cast sits outside any try, so a type that does not implement T surfaces as a
            // plain InvalidCastException.
            return (T)assemblyIns;
        }


        /// <summary>
        /// Resolves and instantiates like CreateInstanceClass, except that the name given to
        /// Assembly.Load is fullName up to its last dot, so "A.B.Importer" loads assembly "A.B".
        /// </summary>
        public static T CreateInstance<T>(string fullName, string assemblyPath)
        {
            string Full_name_format_error = "Full_name_format_error";
            string Loading_assembly_failed = "Loading_assembly_failed";
            string Failure_to_instantiate_objects = "Failure_to_instantiate_objects";

            Type ObjType = null;
            Assembly assembly = null;

            // A null fullName throws ArgumentNullException here, before any try block.
            ObjType = System.Type.GetType(fullName);
            if (ObjType == null)
            {
                try
                {
                    string tmpassemblyPath;

                    if (assemblyPath.EndsWith("dll", StringComparison.OrdinalIgnoreCase))
                    {
                        tmpassemblyPath = assemblyPath;
                    }
                    else
                    {
                        tmpassemblyPath = assemblyPath + ".dll";
                    }
                    string FilePath = System.IO.Path.Combine(CommonString.ReflectPathDirectory, tmpassemblyPath);
                    if (System.IO.File.Exists(FilePath))
                    {
                        assembly = System.Reflection.Assembly.LoadFrom(FilePath);
                    }
                    else
                    {
                        try
                        {

                            // Splitting with RemoveEmptyEntries yields no parts only for an empty
                            // or all-dot name such as "..", which is rejected as a format error.
                            if (fullName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Length < 1)
                            {
                                throw new Exception(Language.Instance.Caption(Full_name_format_error));
                            }
                            // Overwrites assemblyPath with the namespace part. A name with no dot
                            // makes LastIndexOf return -1 and Substring throw, which is caught and
                            // reported as Loading_assembly_failed.
                            assemblyPath = fullName.Substring(0, fullName.LastIndexOf('.'));
                            assembly = Assembly.Load(assemblyPath);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(Language.Instance.Caption(Loading_assembly_failed) + assemblyPath, ex);
                        }
                    }
                }
                catch
                {
                    // Retry path: repeats the name derivation and the load, so its exception
                    // replaces the one from the inner attempt.
                    try
                    {
                        if (fullName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Length < 1)
                        {
                            throw new Exception(Language.Instance.Caption(Full_name_format_error));
                        }
                        assemblyPath = fullName.Substring(0, fullName.LastIndexOf('.'));
                        assembly = Assembly.Load(assemblyPath);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(Language.Instance.Caption(Loading_assembly_failed) + assemblyPath, ex);
                    }
                }



                if (assembly == null)
                {
                    throw new Exception(Language.Instance.Caption(Loading_assembly_failed));
                }


                try
                {
                    // Looks the type up by full name in whichever assembly was loaded; a null
                    // result leads to the check below.
                    ObjType = assembly.GetType(fullName);
                }
                catch (Exception ex)
                {
                    throw new Exception(Language.Instance.Caption(Loading_assembly_failed) + fullName, ex);
                }
            }

            if (ObjType == null)
            {
                throw new Exception(Language.Instance.Caption(Loading_assembly_failed) + fullName);
            }

            object assemblyIns = null;
            try
            {
                assemblyIns = Activator.CreateInstance(ObjType);
            }
            catch (Exception ex)
            {
                throw new Exception(Language.Instance.Caption(Failure_to_instantiate_objects), ex);
            }

            return (T)assemblyIns;
        }

        /// <summary>
        /// 获取程序集实例对象类型
        /// </summary>
        /// <param name="fullName">命名空间.类名</param>
        /// <param name="assemblyPath">程序集(可以是 程序集路径也可以是 程序集名称)</param>
        /// <returns></returns>
        public static Type CreateType(string fullName, string assemblyPath)
        {
            // Keys for the captions that begin each exception; Load_type_failed marks type lookups
            // here, where the two instance creators use Loading_assembly_failed.
            string Full_name_format_error = "Full_name_format_error";
            string Loading_assembly_failed = "Loading_assembly_failed";
            string Failure_to_parse_full_names = "Failure_to_parse_full_names";
            string Load_type_failed = "Load_type_failed";
            Type ObjType = null;
            Assembly assembly = null;

            ObjType = System.Type.GetType(fullName);
            if (ObjType == null)
            {
                try
                {
                    string tmpassemblyPath;

                    if (assemblyPath.EndsWith("dll", StringComparison.OrdinalIgnoreCase))
                    {
                        tmpassemblyPath = assemblyPath;
                    }
                    else
                    {
                        tmpassemblyPath = assemblyPath + ".dll";
                    }
                    string FilePath = System.IO.Path.Combine(CommonString.ReflectPathDirectory, tmpassemblyPath);
                    if(System.IO.File.Exists(FilePath))
                    {
                        assembly = System.Reflection.Assembly.LoadFrom(FilePath);
                    }
                    else
                    {
                        // Unlike CreateInstance, the name derivation here sits outside the try
                        // around Assembly.Load, so a format error or a dot-less name goes straight
                        // to the outer catch unwrapped.
                        if (fullName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Length < 1)
                        {
                            throw new Exception(Language.Instance.Caption(Full_name_format_error));
                        }
                        assemblyPath = fullName.Substring(0, fullName.LastIndexOf('.'));
                        try
                        {
                            assembly = Assembly.Load(assemblyPath);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(Language.Instance.Caption(Loading_assembly_failed) + assemblyPath, ex);
                        }
                    }
                }
                catch
                {
                    try
                    {
                        if (fullName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Length < 1)
                        {
                            throw new Exception(Language.Instance.Caption(Full_name_format_error));
                        }
                        else
                        {
                            assemblyPath = fullName.Substring(0, fullName.LastIndexOf('.'));
                            try
                            {
                                assembly = Assembly.Load(assemblyPath);
                            }
                            catch (Exception ex)
                            {
                                throw new Exception(Language.Instance.Caption(Loading_assembly_failed) + assemblyPath, ex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // When the second attempt also fails, the error is logged through CLog
                        // with the current stack frame and rethrown as
                        // Failure_to_parse_full_names, wrapping the earlier exception.
                        CLog.WriteLog(new StackTrace(new StackFrame(true)), ex.Message);
                        throw new Exception(Language.Instance.Caption(Failure_to_parse_full_names), ex);
                    }
                }
                if (assembly == null)
                {
                    throw new Exception(Language.Instance.Caption(Loading_assembly_failed));
                }

                try
                {
                    ObjType = assembly.GetType(fullName);
                }
                catch (Exception ex)
                {
                    throw new Exception(Language.Instance.Caption(Load_type_failed) + fullName, ex);
                }
            }
            if (ObjType == null)
            {
                throw new Exception(Language.Instance.Caption(Load_type_failed) + fullName);
            }

            // Returns the Type without creating an instance, so it can be passed to InvokeMethod,
            // which creates and caches one.
            return ObjType;
        }
        /// <summary>
        /// 利用反射调用方法，无返回结果
        /// </summary>
        /// <param name="type"></param>
        /// <param name="methodName"></param>
        /// <param name="methodParams"></param>
        public static void InvokeMethod(Type type, string methodName, object[] methodParams)
        {
            try
            {
                object _object = null;
                // The cache is shared by both InvokeMethod overloads. Each Type gets one instance
                // on first use, and every later call reuses it, so fields set by one call are seen
                // by the next. The type needs a public parameterless constructor.
                if (cache.ContainsKey(type))
                {
                    _object = cache[type];

                }
                else
                {
                    _object = Activator.CreateInstance(type);
                    cache.Add(type, _object);
                }
                // InvokeMember picks the method by name and by the runtime types of methodParams;
                // an exception thrown by the method itself arrives wrapped in
                // TargetInvocationException.
                type.InvokeMember(methodName, BindingFlags.InvokeMethod, null, _object, methodParams);
            }
            catch (Exception ex)
            {
                // The exception is logged with the current stack frame, then rethrown to the
                // caller.
                CLog.WriteLog(new StackTrace(new StackFrame(true)), ex.Message);
                throw ex;
            }

        }
        /// <summary>
        /// 利用反射技术，返回结果
        /// </summary>
        /// <param name="type"></param>
        /// <param name="methodName"></param>
        /// <param name="methodParams"></param>
        /// <returns></returns>
        public static T InvokeMethod<T>(Type type, string methodName, object[] methodParams)
        {
            try
            {
                object _object = null;
                if (cache.ContainsKey(type))
                {
                    _object = cache[type];

                }
                else
                {
                    _object = Activator.CreateInstance(type);
                    cache.Add(type, _object);
                }
                // The result is cast to T. A method with no return value yields null, which passes
                // for a reference-type T but throws for a value type.
                return (T)type.InvokeMember(methodName, BindingFlags.InvokeMethod, null, _object, methodParams);
            }
            catch (Exception ex)
            {
                CLog.WriteLog(new StackTrace(new StackFrame(true)), ex.Message);
                throw ex;
            }

        }

        /// <summary>
        /// 获取上一个错误信息
        /// </summary>
        /// <returns></returns>
        public static string GetLastErrorMessage()
        {
            // Lets GetFunction append system text for the last Win32 error code to its failure
            // messages.
            return ReflectHelper.GetSysErrorMsg(ReflectHelper.GetLastError());
        }


        public static string GetSysErrorMsg(int errCode)
        {
            IntPtr tempptr = IntPtr.Zero;

            string msg = null;

            // Passes errCode and language id 0 to FormatMessage, which writes the text into msg;
            // the call's return value is not checked, so msg is returned as the call left it.
            FormatMessage(0x1000 | 0x0200 | 0x0100, ref tempptr, errCode, 0, ref msg, 255, ref tempptr);

            return msg;

        }

        /// <summary>
        /// 获取导出函数指针
        /// </summary>
        /// <param name="dllName"></param>
        /// <param name="functionName"></param>
        /// <param name="functionType"></param>
        /// <returns></returns>
        static Delegate GetFunction(string dllName, string functionName, Type functionType, ref IntPtr dllModule)
        {
            string Failed_to_load = "Failed_to_load";
            string Failed_to_load_method = "Failed_to_load_method";
            string Failure_to_obtain_method = "Failure_to_obtain_method";

            Delegate result = null;

            // The name is tried as given first, so the system's library search applies; the plugin
            // directory is tried only when that fails.
            dllModule = ReflectHelper.LoadLibrary(dllName);

            if (dllModule == IntPtr.Zero)
            {
                // This is plain string concatenation, not Path.Combine, so ReflectPathDirectory
                // must end with a separator to name a file inside it. For example, "dir\" plus
                // "calc.dll" gives "dir\calc.dll".
                string FilePath = CommonString.ReflectPathDirectory + dllName;
                dllModule = ReflectHelper.LoadLibrary(FilePath);
                if (dllModule == IntPtr.Zero)
                {
                    throw new Exception(Language.Instance.Caption(Failed_to_load) + dllName + ":" + ReflectHelper.GetLastErrorMessage());
                }
            }

            // dllModule already holds the handle for the caller, who owns it on success and must
            // call FreeLibrary after using the delegate.
            IntPtr pAddr = ReflectHelper.GetProcAddress(dllModule, functionName);

            if (pAddr == IntPtr.Zero)
            {
                // The module is released before throwing, so a missing export does not leave the
                // library loaded.
                ReflectHelper.FreeLibrary(dllModule);
                throw new Exception(Language.Instance.Caption(Failed_to_load_method) + functionName + ":" + ReflectHelper.GetLastErrorMessage());
            }

            // Wraps the raw export address in a delegate of functionType; calls through it are
            // valid only while the module stays loaded.
            result = Marshal.GetDelegateForFunctionPointer(pAddr, functionType);

            if (result == null)
            {
                throw new Exception(Language.Instance.Caption(Failure_to_obtain_method) + functionName);
            }

            return result;
        }

        /// <summary>
        /// Copies bytelen bytes from unmanaged memory and decodes them as UTF-8. A length of 0
        /// returns an empty string without reading the pointer, so a zero pointer is accepted in
        /// that case.
        /// </summary>
        static string Utf8ToStr(IntPtr ppszNoSecurityObjectList, int bytelen)
        {
                if (bytelen == 0)
                {
                    return string.Empty;
                }

                byte[] arrUTF = new Byte[bytelen];

                Marshal.Copy(ppszNoSecurityObjectList, arrUTF, 0, bytelen);

                string strFromInterface = Encoding.UTF8.GetString(arrUTF);

            return strFromInterface;
        }

        /// <summary>
        /// Encodes the string as UTF-8 into a new HGlobal buffer with no terminating zero, so the
        /// receiver must rely on size. Size counts bytes, not characters: "é" is 1 character but 2
        /// bytes. A null string throws from GetBytes. The caller frees the buffer with
        /// Marshal.FreeHGlobal.
        /// </summary>
        static void strToUtf8(String pszObjectList, out IntPtr ppszObjectList, out int size)
        {

                //设置一个字节数组接收输入的字符串
                byte[] arrUTF = System.Text.Encoding.UTF8.GetBytes(pszObjectList);

                //数组的长度就是缓冲区的大小
                size = arrUTF.Length;

                //分配空间
                ppszObjectList = Marshal.AllocHGlobal(size);

                //将数组的内容复制到这块空间
                Marshal.Copy(arrUTF, 0, ppszObjectList, size);
        }

        /// <summary>
        /// Variant for exports shaped like ExternalFunction4, which return no length; otherwise it
        /// follows the same load, call, decode, release and unload steps as ExternalFunctionCall.
        /// </summary>
        public static string ExternalFunctionCall4(string dllName, string functionName, string parameter)
        {
            string Additional_errors = "Additional_errors";
            string ret = string.Empty;
            try
            {
                // The library and function are logged before loading, so the log shows which call
                // was attempted even when it then fails.
                CLog.WriteLog(new StackTrace(new StackFrame(true)), string.Format("DLL:{0},Fun:{1}", dllName, functionName));
                IntPtr dllModule = System.IntPtr.Zero;
                ExternalFunction4 externalFunction = (ExternalFunction4)ReflectHelper.GetFunction(dllName, functionName, typeof(ExternalFunction4), ref dllModule);
                IntPtr _parameter;
                int parameterLen = 0;
                strToUtf8(parameter, out _parameter, out parameterLen);
                IntPtr _resultPtr;
                _resultPtr = externalFunction(_parameter, parameterLen);
                // The input buffer is freed as soon as the call returns, so the export must not
                // keep that pointer.
                Marshal.FreeHGlobal(_parameter);
                // The result is NUL-terminated; it must be read before FreeString releases it.
                int resultLen = 0;
                while (Marshal.ReadByte(_resultPtr, resultLen) != 0) resultLen++;
                // The scan stops before the zero byte, so the decoded text excludes it: the bytes
                // for "ok" followed by a zero give resultLen 2.
                ret = Utf8ToStr(_resultPtr, resultLen);

                // FreeString is optional: without it the result buffer is not released here, and
                // only the module is unloaded.
                IntPtr freehandle = ReflectHelper.GetProcAddress(dllModule, "FreeString");
                if (freehandle == IntPtr.Zero)
                {
                    ReflectHelper.FreeLibrary(dllModule);
                    return ret;
                }
                Freestring free = (Freestring)Marshal.GetDelegateForFunctionPointer(freehandle, typeof(Freestring));
                // FreeString runs before FreeLibrary, because its address is valid only while the
                // module is loaded.
                free(_resultPtr);
                ReflectHelper.FreeLibrary(dllModule);
            }
            catch (Exception ex)
            {
                CLog.WriteLog(new StackTrace(new StackFrame(true)), ex.Message);
                // Any failure inside the try, including those from GetFunction, is logged and
                // replaced by a new exception. Its text joins the caption, the original message
                // and the DLL and function names, and the original exception is not attached as
                // inner exception.
                throw new Exception(Language.Instance.Caption(Additional_errors) + ex.Message + string.Format("DLL:{0},Fun:{1}", dllName, functionName));
            }
            return ret;

        }

        /// <summary>
        /// 外部函数调用
        /// </summary>
        /// <param name="dllName"></param>
        /// <param name="functionName"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static string ExternalFunctionCall(string dllName, string functionName, string parameter)
        {
            string Additional_errors = "Additional_errors";
            string ret = string.Empty;
            try
            {
                CLog.WriteLog(new StackTrace(new StackFrame(true)), string.Format("DLL:{0},Fun:{1}", dllName, functionName));
                IntPtr dllModule = System.IntPtr.Zero;
                // GetFunction also returns the module handle through dllModule, which is needed
                // later for the FreeString lookup and FreeLibrary.
                ExternalFunction externalFunction = (ExternalFunction)ReflectHelper.GetFunction(dllName, functionName, typeof(ExternalFunction), ref dllModule);
                IntPtr _parameter;
                int parameterLen = 0;
                strToUtf8(parameter, out _parameter, out parameterLen);
                IntPtr _resultLen = IntPtr.Zero;
                // The export writes the result's byte length into _resultLen. The explicit
                // conversion to int below throws OverflowException in a 64-bit process if that
                // value exceeds int range.
                IntPtr _resultPtr = externalFunction(_parameter, parameterLen, ref _resultLen);
                Marshal.FreeHGlobal(_parameter);
                // The result is decoded before FreeString or FreeLibrary run, since the buffer may
                // belong to the library being released.
                ret = Utf8ToStr(_resultPtr, (int)_resultLen);

                // Same optional release step as in ExternalFunctionCall4: a missing FreeString
                // export only skips freeing the result.
                IntPtr freehandle = ReflectHelper.GetProcAddress(dllModule, "FreeString");
                if (freehandle == IntPtr.Zero)
                {
                    ReflectHelper.FreeLibrary(dllModule);
                    return ret;
                }
                Freestring free = (Freestring)Marshal.GetDelegateForFunctionPointer(freehandle, typeof(Freestring));
                free(_resultPtr);
                ReflectHelper.FreeLibrary(dllModule);
            }
            catch (Exception ex)
            {
                CLog.WriteLog(new StackTrace(new StackFrame(true)), ex.Message);
                throw new Exception(Language.Instance.Caption(Additional_errors) + ex.Message + string.Format("DLL:{0},Fun:{1}", dllName, functionName));
            }
            return ret;

        }


        /// <summary>
        /// 外部函数调用，二进制流
        /// </summary>
        /// <param name="dllName"></param>
        /// <param name="functionName"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static string ExternalFunctionCallP2(string dllName, string functionName, string parameter, string parameter2)
        {
            string Additional_errors = "Additional_errors";
            string ret = string.Empty;
            try
            {
                CLog.WriteLog(new StackTrace(new StackFrame(true)), string.Format("DLL:{0},Fun:{1}", dllName, functionName));
                IntPtr dllModule = System.IntPtr.Zero;
                ExternalFunctionP2 externalFunction = (ExternalFunctionP2)ReflectHelper.GetFunction(dllName, functionName, typeof(ExternalFunctionP2), ref dllModule);
                IntPtr _parameter, _parameter2;
                int parameterLen = 0, parameter2Len = 0;
                strToUtf8(parameter, out _parameter, out parameterLen);
                // Each string gets its own HGlobal buffer, and both are freed right after the
                // call.
                strToUtf8(parameter2, out _parameter2, out parameter2Len);
                IntPtr _resultLen = IntPtr.Zero;
                // Argument order follows ExternalFunctionP2, with each buffer immediately followed
                // by its byte count.
                IntPtr _resultPtr = externalFunction(_parameter, parameterLen, _parameter2, parameter2Len, ref _resultLen);

                Marshal.FreeHGlobal(_parameter);
                Marshal.FreeHGlobal(_parameter2);
                ret = Utf8ToStr(_resultPtr, (int)_resultLen);

                IntPtr freehandle = ReflectHelper.GetProcAddress(dllModule, "FreeString");
                if (freehandle == IntPtr.Zero)
                {
                    ReflectHelper.FreeLibrary(dllModule);
                    return ret;
                }
                Freestring free = (Freestring)Marshal.GetDelegateForFunctionPointer(freehandle, typeof(Freestring));
                free(_resultPtr);
                ReflectHelper.FreeLibrary(dllModule);
            }
            catch (Exception ex)
            {
                CLog.WriteLog(new StackTrace(new StackFrame(true)), ex.Message);
                throw new Exception(Language.Instance.Caption(Additional_errors) + ex.Message + string.Format("DLL:{0},Fun:{1}", dllName, functionName));
            }
            return ret;

        }


        public static string ExternalFunctionCallP3(string dllName, string functionName, string parameter, string parameter2, string parameter3, string parameter4)
        {
            string Additional_errors = "Additional_errors";
            string ret = string.Empty;
            try
            {
                CLog.WriteLog(new StackTrace(new StackFrame(true)), string.Format("DLL:{0},Fun:{1}", dllName, functionName));
                IntPtr dllModule = System.IntPtr.Zero;
                ExternalFunctionP3 externalFunction = (ExternalFunctionP3)ReflectHelper.GetFunction(dllName, functionName, typeof(ExternalFunctionP3), ref dllModule);
                // _parameter4 starts as zero and receives the result pointer from the export,
                // while _resultLen receives its byte length.
                IntPtr _parameter4 = default(IntPtr), _parameter, _parameter2, _parameter3;
                int parameterLen = 0, parameter2Len = 0, parameter3Len = 0;
                strToUtf8(parameter, out _parameter, out parameterLen);
                strToUtf8(parameter2, out _parameter2, out parameter2Len);
                strToUtf8(parameter3, out _parameter3, out parameter3Len);
                IntPtr _resultLen = IntPtr.Zero;
                // The export itself returns void, so all of its output comes back through the two
                // ref arguments.
                externalFunction(_parameter, parameterLen, _parameter2, parameter2Len, _parameter3, parameter3Len, ref _parameter4, ref _resultLen);

                Marshal.FreeHGlobal(_parameter);
                Marshal.FreeHGlobal(_parameter2);
                Marshal.FreeHGlobal(_parameter3);
                // If the export leaves _resultLen at zero, Utf8ToStr returns an empty string
                // without reading _parameter4.
                ret = Utf8ToStr(_parameter4, (int)_resultLen);


                IntPtr freehandle = ReflectHelper.GetProcAddress(dllModule, "FreeString");
                if (freehandle == IntPtr.Zero)
                {
                    ReflectHelper.FreeLibrary(dllModule);
                    return ret;
                }
                Freestring free = (Freestring)Marshal.GetDelegateForFunctionPointer(freehandle, typeof(Freestring));
                // Releases the pointer the export wrote into _parameter4, before the module is
                // unloaded.
                free(_parameter4);
                ReflectHelper.FreeLibrary(dllModule);
            }
            catch (Exception ex)
            {
                CLog.WriteLog(new StackTrace(new StackFrame(true)), ex.Message);
                throw new Exception(Language.Instance.Caption(Additional_errors) + ex.Message + string.Format("DLL:{0},Fun:{1}", dllName, functionName));
            }
            return ret;

        }
    }
}
