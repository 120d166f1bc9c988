/*
 * Runs two kinds of native object query through P/Invoke and returns each result as a managed
 * string. Each public call creates a native strategy handle, passes its settings as UTF-8 bytes,
 * runs the query on a small JSON request built from a class ID and an object ID, decodes the UTF-8
 * result and deletes the handle. strToUtf8 allocates every input buffer, and the caller frees it
 * right after the native call that reads it. The two delegate types describe callbacks that take
 * pointer-and-length pairs and report the result length by reference.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

// 用于返回查询结果的 dll 外部函数
namespace SYDATO.Import.Common
{
    /// <summary>
    /// 外部函数原型
    /// </summary>
    public delegate IntPtr ExternalFunction(IntPtr parameter, int _parameterLen, ref IntPtr _resultLen);
    public delegate IntPtr ExternalFunctionP2(IntPtr parameter, int _parameterLen, IntPtr parameter2, int _parameter2Len, ref IntPtr _resultLen);


    namespace helper
    {

        

        /// <summary>
        /// Holds no state of its own. Each call creates and deletes its own strategy handle and
        /// buffers, so no handle or buffer is shared between calls.
        /// </summary>
        public class TreeNodesHelper
        {
            ///调用QuaryEngine返回单个查询的函数
            ///NewRTQueryStrategy 用于分配内存,返回句柄给其他函数使用
            [DllImport("EAPCIQuery.dll")]
            public static extern IntPtr NewRTQueryStrategy();

            ///DeleteRTQueryStrategy 用于释放内存句柄.
            [DllImport("EAPCIQuery.dll")]
            public static extern IntPtr DeleteRTQueryStrategy(IntPtr sg);

            /// 以下函数均用于为句柄参数赋值 : Role
            [DllImport("EAPCIQuery.dll")]
            public static extern void SetRTQueryStrategyRole(IntPtr sg, IntPtr utf8Role, int utf8role_len);

            /// RTQuery 对象查询的实际执行过程. 输出结果为 Utf8ToStr(ppszNoSecurityObjectList)
            [DllImport("EAPCIQuery.dll")]
            public static extern void RTQuery(IntPtr   _begin_utf8, int _begin_utf8_len, IntPtr sg, ref IntPtr _result, ref IntPtr _resultLen);


            ///调用QuaryEngine返回PS查询的函数
            ///NewPQueryStrategy 用于分配内存,返回句柄给其他函数使用
            [DllImport("EAPCIQuery.dll")]
            public static extern IntPtr NewPQueryStrategy();

            ///DeletePQueryStrategy 用于释放内存句柄.
            [DllImport("EAPCIQuery.dll")]
            public static extern void DeletePQueryStrategy(IntPtr sg);

            /// 以下函数均用于为句柄参数赋值 : Behavior
            [DllImport("EAPCIQuery.dll")]
            public static extern void SetPQueryStrategyBehavior(IntPtr sg, IntPtr utf8Behavior, int utf8Behavior_len);

            /// 以下函数均用于为句柄参数赋值 : Method
            [DllImport("EAPCIQuery.dll")]
            public static extern void SetPQueryStrategyMethod(IntPtr sg, IntPtr utf8Method, int utf8Method_len);

            /// PQuery 对象查询的实际执行过程. 输出结果为 Utf8ToStr(ppszNoSecurityObjectList)
            [DllImport("EAPCIQuery.dll")]
            public static extern void PQuery(IntPtr _begin, int _begin_len, IntPtr sg, ref IntPtr _result, ref IntPtr _resultLen);


            /// <summary>
            /// Runs the RT query for one object. The role string configures the strategy first,
            /// then the JSON request is passed in. The result length comes back through a by-ref
            /// IntPtr and is narrowed to int before decoding.
            /// </summary>
            public static string ExternalFunctionCall4NodeTreeRQ(uint classId, uint objId, string utf8role)
            {
                IntPtr _resultPtr = IntPtr.Zero;

                // For classId 12 and objId 345 this builds {"ClassID":12,"ObjectID":345}. Unsigned
                // integers format as plain digits, so no quoting or escaping is needed.
                string strJson = "{\"ClassID\":" + classId + ",\"ObjectID\":" + objId + "}";

                IntPtr _sg = NewRTQueryStrategy();
                IntPtr _role;
                int _rolelen = 0;
                // The buffer holds exactly the UTF-8 byte count with no terminating zero, so the
                // length must be passed along with the pointer.
                strToUtf8(utf8role, out _role, out _rolelen);
                SetRTQueryStrategyRole(_sg, _role, _rolelen);
                // The role buffer is released as soon as the setter returns, so the native side
                // must not keep that pointer.
                Marshal.FreeHGlobal(_role);

                IntPtr _utf8Object;
                int _utf8ObjectLen = 0;
                strToUtf8(strJson, out _utf8Object, out _utf8ObjectLen);

                IntPtr _resultLen = IntPtr.Zero;
                // The request buffer has to stay allocated until this call returns. It is freed
                // only afterwards.
                RTQuery(_utf8Object, _utf8ObjectLen, _sg, ref _resultPtr, ref _resultLen);
                Marshal.FreeHGlobal(_utf8Object);

                // The byte length is narrowed to int, because Utf8ToStr copies exactly that many
                // bytes. The result is read before the strategy that holds it is deleted.
                string result = Utf8ToStr(_resultPtr, (int)_resultLen);
                DeleteRTQueryStrategy(_sg);
                return result;
            }


            /// <summary>
            /// Copies exactly bytelen bytes from native memory into a managed array and decodes
            /// them as UTF-8. A zero length returns an empty string without reading the pointer at
            /// all.
            /// </summary>
            private static string Utf8ToStr(IntPtr ppszNoSecurityObjectList, int bytelen)
            {
                if (bytelen == 0)
                {
                    return string.Empty;
                }
                byte[] bs = new byte[bytelen];

                Marshal.Copy(ppszNoSecurityObjectList, bs, 0, bytelen);
                return System.Text.Encoding.UTF8.GetString(bs);
            }
            /// <summary>
            /// Encodes the string as UTF-8 and copies it into a new unmanaged block of exactly that
            /// size. The caller owns the block and must release it with Marshal.FreeHGlobal. An
            /// empty string gives a size of 0.
            /// </summary>
            private static void strToUtf8(string pszObjectList, out IntPtr ppszObjectList, out int size)
            {
                byte[] bs = System.Text.Encoding.UTF8.GetBytes(pszObjectList);
                size = bs.Length;
                ppszObjectList = Marshal.AllocHGlobal(size);

                Marshal.Copy(bs, 0, ppszObjectList, size);
            }

            /* 按指定类型的对象ID查询，返回查询到的结果。
            *  由于封装的 dll 不在这个项目中 ，必须要使用非托管接口
            */
            public static string ExternalFunctionCall4NodeTreePQ(int classId, int objId, string behavior, string method)
            {
                IntPtr _resultPtr = IntPtr.Zero;

                string strJson = "{\"ClassID\":" + classId + ",\"ObjectID\":" + objId + "}";

                // Follows the same sequence as the RT variant, but sets two strategy values,
                // behavior and then method. Each buffer is freed right after its setter.
                IntPtr _sg = NewPQueryStrategy();
                IntPtr _behavior;
                int _behaviorlen = 0;
                strToUtf8(behavior, out _behavior, out _behaviorlen);
                SetPQueryStrategyBehavior(_sg, _behavior, _behaviorlen);
                Marshal.FreeHGlobal(_behavior);

                IntPtr _method;
                int _methodlen = 0;
                strToUtf8(method, out _method, out _methodlen);
                SetPQueryStrategyMethod(_sg, _method, _methodlen);
                Marshal.FreeHGlobal(_method);

                IntPtr _utf8Object;
                int _utf8ObjectLen = 0;
                strToUtf8(strJson, out _utf8Object, out _utf8ObjectLen);

                IntPtr _resultLen = IntPtr.Zero;
                PQuery(_utf8Object, _utf8ObjectLen, _sg, ref _resultPtr, ref _resultLen);
                Marshal.FreeHGlobal(_utf8Object);
                // A zero length or a null result pointer returns an empty string without reading
                // any native memory. The strategy is deleted on every path.
                if( _resultLen == IntPtr.Zero)
                {
                    DeletePQueryStrategy(_sg);
                    return "";
                } 

                if( _resultPtr == IntPtr.Zero )
                {
                    DeletePQueryStrategy(_sg);
                    return "";
                }

                // This line is reached only when both the length and the pointer are non-zero. The
                // cast requires the length to fit in an int.
                string result = Utf8ToStr(_resultPtr, (int)_resultLen);
                DeletePQueryStrategy(_sg);
                return result;
            }
        }
    }

}
