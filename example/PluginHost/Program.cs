/*
 * Stands in for the retrieval service to exercise one query layer end to end. It creates the layer
 * type named on the command line, points it at a single core built from the URL argument, and
 * indexes the XML file's documents. It then commits and runs the query. Each result item is
 * printed by reflection, skipping properties that hold nothing. The calls keep the order
 * Initialize, InsertDocuments, Commit, Execute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;

namespace PluginHost
{
    /// <summary>
    /// Does the host's part, as the retrieval service does when it loads the plug-in: creates the layer class
    /// named on the command line, initializes it for one core, adds the documents of an XML file, commits,
    /// runs one query and prints the result items.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exit code 2 means wrong usage, 1 means any failure after that, and 0 means success.
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: PluginHost <LayerClass> <core URL> <docs.xml> <query>");
                return 2;
            }
            try
            {
                // A name without a dot gets the "SolrIRPlugin." prefix, so "X" is looked up as
                // "SolrIRPlugin.X". The true argument makes an unknown type throw, which is caught
                // below.
                Type layerType = typeof(IQueryLayer).Assembly.GetType(args[0].Contains(".") ? args[0] : "SolrIRPlugin." + args[0], true);
                IQueryLayer layer = (IQueryLayer)Activator.CreateInstance(layerType);
                Uri coreUrl = new Uri(args[1]);
                HostInfo host = new HostInfo
                {
                    Host = coreUrl.Host,
                    Port = (uint)coreUrl.Port,
                    Context = coreUrl.AbsolutePath.Trim('/'),
                    BaseContext = coreUrl.AbsolutePath.Trim('/').Split('/')[0],
                    URL = args[1].TrimEnd('/')
                };
                layer.Initialize(new List<HostInfo> { host });
                layer.InsertDocuments(File.ReadAllText(args[2]), null);
                layer.Commit();
                CVSearchResp response = layer.Execute(args[3], 50, 0);
                // A null searchResult or item list throws here and ends in exit code 1.
                foreach (GResultItem item in response.searchResult.resultItem)
                {
                    Console.WriteLine("item:");
                    PrintFields(item, "  ");
                }
                Console.WriteLine("total hits: {0}", response.proccessingInfo.totalHits);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// Prints every public property of an item that holds a value, and the properties of its nested parts.
        /// </summary>
        private static void PrintFields(object item, string indent)
        {
            foreach (PropertyInfo property in item.GetType().GetProperties())
            {
                // Indexed properties cannot be read without arguments, so they count as null and
                // are skipped.
                object value = property.GetIndexParameters().Length == 0 ? property.GetValue(item) : null;
                // Skips empty values: null, "", empty collections, and value types equal to their
                // default, such as 0 or false.
                if (value == null || value is string text && text.Length == 0 || value is ICollection list && list.Count == 0
                    || value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType())))
                {
                    continue;
                }
                // Strings, primitives, enums and sequences print on one line, with sequence
                // elements joined by ", ". Other value types fall through unprinted.
                if (value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is IEnumerable)
                {
                    Console.WriteLine("{0}{1}: {2}", indent, property.Name, value is IEnumerable && !(value is string) ? string.Join(", ", (IEnumerable<object>)ToObjects((IEnumerable)value)) : value);
                }
                else if (value.GetType().IsClass)
                {
                    Console.WriteLine("{0}{1}:", indent, property.Name);
                    // Nested class values print beneath their name, two spaces deeper.
                    PrintFields(value, indent + "  ");
                }
            }
        }

        /// <summary>
        /// Wraps a non-generic sequence as IEnumerable&lt;object&gt; so string.Join can take it,
        /// boxing any value-type elements.
        /// </summary>
        private static IEnumerable<object> ToObjects(IEnumerable values)
        {
            foreach (object value in values)
            {
                yield return value;
            }
        }
    }
}
