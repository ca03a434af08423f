/*
 * Collects BAML streams from a skin assembly. It loads the assembly by name, opens each of its own
 * .resources containers with a ResourceReader, and keeps the entries that IsRelevantResource
 * accepts. An entry is kept when its key ends in .baml, its value is a stream, and either no name
 * was asked for or the key equals the asked name, ignoring case. The matching streams come back in
 * the order found, as a read-only list.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Resources;

namespace Sytemex.Converter.UI.Skins
{
    public class SkinBamlResolver : MarshalByRefObject
    {
        internal static ReadOnlyCollection<Stream> GetSkinBamlStreams(AssemblyName skinAssemblyName,
            string bamlResourceName)
        {
            List<Stream> streams = new List<Stream>();

            Assembly assembly = Assembly.Load(skinAssemblyName);
            string[] resourceNames = assembly.GetManifestResourceNames();

            foreach (string resourceName in resourceNames)
            {
                ManifestResourceInfo resourceInfo = assembly.GetManifestResourceInfo(resourceName);
                // Resources kept in another assembly are skipped, and only this assembly's own
                // .resources streams are read; other embedded files, such as fonts, are left.
                if (resourceInfo.ResourceLocation
                    != ResourceLocation.ContainedInAnotherAssembly
                    && resourceName.EndsWith(".resources", StringComparison.OrdinalIgnoreCase))
                {
                    // Each remaining manifest resource is read as a .resources file.
                    Stream stream = assembly.GetManifestResourceStream(resourceName);
                    // The reader is disposed after its entries are read; the collected entry
                    // streams are not disposed here.
                    using (ResourceReader reader = new ResourceReader(stream))
                    {
                        foreach (DictionaryEntry entry in reader)
                            if (IsRelevantResource(entry, bamlResourceName))
                                streams.Add(entry.Value as Stream);
                    }
                }
            }

            // Empty when nothing matches, but never null.
            return new ReadOnlyCollection<Stream>(streams);
        }

        private static bool IsRelevantResource(DictionaryEntry entry, string resourceName)
        {
            // A key that isn't a string gives null, and a null path has a null extension, so that
            // entry fails the .baml test.
            string key = entry.Key as string;
            string extension = Path.GetExtension(key);

            bool isBamlResource = String.Compare(
                extension, ".baml", StringComparison.OrdinalIgnoreCase) == 0;

            bool isStreamResource = entry.Value is Stream;

            // A null or empty name accepts every BAML entry; otherwise the whole key must match,
            // so "skin.baml" matches "Skin.BAML".
            bool isRelevantResource = String.IsNullOrEmpty(resourceName)
                || (String.Compare(
                    resourceName, key, StringComparison.OrdinalIgnoreCase) == 0);

            return isBamlResource && isStreamResource && isRelevantResource;
        }
    }
}
