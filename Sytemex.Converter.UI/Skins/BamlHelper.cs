/*
 * Turns a BAML stream into an object tree by calling XamlReader's non-public static LoadBaml
 * through reflection, with a new parser context. The method is looked up once, and the result is
 * cast to the caller's root type.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Markup;
namespace Sytemex.Converter.UI.Skins
{
    public static class BamlHelper
    {
        private static readonly MethodInfo _loadBamlMethod = InitializeLoadBamlMethod();

        private static MethodInfo InitializeLoadBamlMethod()
        {
            Type xamlReaderType = typeof(XamlReader);
            return xamlReaderType.GetMethod("LoadBaml",
                BindingFlags.NonPublic | BindingFlags.Static);
        }

        public static TRoot LoadBaml<TRoot>(Stream stream)
        {
            ParserContext context = new ParserContext();

            object[] arguments = new object[] { stream, context, null, false };
            object result = _loadBamlMethod.Invoke(null, arguments);

            // The cast throws if the root is of another type.
            return (TRoot)result;
        }
    }
}
