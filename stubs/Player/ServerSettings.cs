// Host part of the program (stubs/Player), a stand-in for the Unity player, not the game's code: what a
// build made for another server would hold. It points the client's two server addresses at --server URL.
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace PlayerHost
{
    public static class ServerSettings
    {
        const BindingFlags PublicStatic = BindingFlags.Public | BindingFlags.Static;

        public static void PointAt(string url)
        {
            string root = url.TrimEnd('/');

            // API: ApiConnector sends each request to `baseUrl + apiName.ToName()`, and baseUrl returns the
            // public static field apiBaseURL, so the field gets the URL with one trailing slash.
            FieldInfo api = StaticField("ApiConnector", "apiBaseURL");
            if (api != null)
            {
                Set(api, root + "/");
                Console.WriteLine("server: API requests go to " + root + "/<ApiName>");
            }

            // Asset bundles: AssetBundleManager.Initialize takes its base from CreateURL(), which is
            // `DomainName + "/ab/<platform>/<resource version>/"`; DomainName is public static readonly.
            FieldInfo bundles = StaticField("AssetBundleManager", "DomainName");
            if (bundles != null)
            {
                Set(bundles, root);
                Console.WriteLine("server: asset bundles come from " + root + "/ab/<platform>/<rv>/");
            }
        }

        static FieldInfo StaticField(string typeName, string fieldName)
        {
            Type type = MainScene.GameType(typeName);
            FieldInfo field = type == null ? null : type.GetField(fieldName, PublicStatic);
            if (field == null) Console.WriteLine("server: " + typeName + "." + fieldName + " is not in the build");
            return field;
        }

        /// <summary>
        /// Stores a static field. FieldInfo.SetValue refuses an initonly (readonly) static field once its class
        /// is initialised, so such a field is stored with `stsfld` from a dynamic method, after the class
        /// constructor has run (it would otherwise overwrite the value later).
        /// </summary>
        static void Set(FieldInfo field, object value)
        {
            if (!field.IsInitOnly) { field.SetValue(null, value); return; }
            RuntimeHelpers.RunClassConstructor(field.DeclaringType.TypeHandle);
            var method = new DynamicMethod("Set" + field.Name, null, new[] { typeof(object) }, typeof(ServerSettings).Module, true);
            ILGenerator il = method.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(field.FieldType.IsValueType ? OpCodes.Unbox_Any : OpCodes.Castclass, field.FieldType);
            il.Emit(OpCodes.Stsfld, field);
            il.Emit(OpCodes.Ret);
            method.Invoke(null, new[] { value });
        }
    }
}
