using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Collections;

namespace Pelvevel.Utils
{
    public class CollectionUtils
    {
        /// <summary>
        /// provides a place holder for services like inserting/removing/modifying/getting etc.
        /// all the attributes of collection while enabling the opportunity to
        /// capture custom comparer.
        /// - this method takes an item and a colleciton.
        /// - checks the item in the collection and inserts the item only if
        ///   there is no matching entry in the collection
        /// </summary>
        public static bool Insert<T, U>(ICollection<T> container, T item, U comparer) where U : IEqualityComparer<T>
        {
            bool inserted = false;
            if (container != null)
            {
                if (CheckItemInList<T, U>(container, item, comparer) == false)
                {
                    container.Add(item);
                    inserted = true;
                }
            }
            return inserted;
        }

        public delegate U CustomOperation<T, U>(T attrValue);

        /// <summary>
        /// enumerates the collection and performs the operation
        /// as passed on the event of finding a match.
        /// </summary>
        /// <typeparam name="Item">item found in collection</typeparam>
        /// <typeparam name="Result">Result of the operation</typeparam>
        /// <param name="traverser">enumerator for the collection</param>
        /// <param name="operation">delegate</param>
        public static void EnumerateAndOperate<Item, Result>(IEnumerator<Item> traverser, CustomOperation<Item, Result> operation)
        {
            if (traverser != null)
            {
                while (traverser.MoveNext())
                {
                    Item currentItem = traverser.Current;
                    if (currentItem != null)
                    {
                        // Null items are skipped, and the operation's result is thrown away.
                        operation(traverser.Current);
                    }
                }
            }
        }

        /// <summary>
        /// check the item in the collection.
        /// </summary>
        /// <typeparam name="T">the type of item to check</typeparam>
        /// <typeparam name="U">the comparer class using which check</typeparam>
        /// <param name="container">container of items</param>
        /// <param name="itemToCheck">the item to check</param>
        public static bool CheckItemInList<T, U>(ICollection<T> container, T itemToCheck, U comparer) where U : IEqualityComparer<T>
        {
            bool found = false;
            if (container != null)
            {
                foreach (T item in container)
                {
                    if (comparer != null)
                    {
                        if (comparer.Equals(item, itemToCheck) == true)
                        {
                            found = true;
                            break;
                        }
                    }
                    else
                    {
                        // Without a comparer, a null item in the container throws here.
                        if (item.Equals(itemToCheck))
                        {
                            found = true;
                            break;
                        }
                    }
                }
            }
            return found;
        }

        public delegate bool GenericOperation<T>(T attrValue);
        public static void ExtractTokens<T>(String tokens, String separator, GenericOperation<T> operation, TypeConvertor<T, String> t)
        {
            if (operation != null && t != null)
            {
                if (!String.IsNullOrEmpty(tokens))
                {
                    // Empty tokens are dropped, and every character in separator acts as a
                    // delimiter.
                    String[] tokenArr = tokens.Split(separator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < tokenArr.Length; i++)
                    {
                        operation(t(tokenArr[i]));
                    }
                }
            }
        }

        public delegate T TypeConvertor<T, U>(U uType);

        /// <summary>
        /// check if the collection size is 0.
        /// evaluate and return null or empty
        /// </summary>
        /// <typeparam name="T">type of item in collection to be stored</typeparam>
        /// <typeparam name="U">type of item in the collection</typeparam>
        /// <param name="collection">the collection to be converted to list</param>
        /// <param name="typeConvertor">class to convert the item object to another object</param>
        public static List<T> ConvertCollectionToList<T, U>(ICollection<U> collection, TypeConvertor<T, U> typeConvertor)
        {
            List<T> retList = new List<T>();
            if (collection != null && collection.Count > 0 && typeConvertor != null)
            {
                foreach (U item in collection)
                {
                    T t = typeConvertor(item);
                    // Null conversions are skipped, so the list can be shorter than the input.
                    if (t != null)
                    {
                        retList.Add(t);
                    }
                }
            }
            return retList;
        }

        public delegate T ItemProcessor<T>(T item);
        /// <summary>
        /// The collection is changed in place and the same instance is returned. A read-only
        /// collection throws at Clear.
        /// </summary>
        public static ICollection<T> ProcessItemsInCollection<T>(ICollection<T> collection, ItemProcessor<T> processor)
        {
            ICollection<T> retCollection = collection;
            if (collection != null && collection.Count > 0 && processor != null)
            {
                List<T> tempClctn = collection.ToList<T>();
                // Items are copied out first, because the collection is cleared before they are
                // added back.
                collection.Clear();
                foreach (T item in tempClctn)
                {
                    collection.Add(processor(item));
                }
            }
            return retCollection;
        }


        public static String ConvertItemsToDelimiterSeparatedString<T>(ICollection<T> collection, String delimiter, TypeConvertor<String, T> conv)
        {
            StringBuilder extractedStr = new StringBuilder();
            if (collection != null && conv != null)
            {
                int idx = 1;
                foreach (var val in collection)
                {
                    String s = conv(val);
                    // Empty conversions are skipped. A trailing delimiter is removed only when the
                    // last item is the empty one.
                    if (!String.IsNullOrEmpty(s))
                    {
                        extractedStr.Append(s);
                        if (collection.Count != idx)
                        {
                            extractedStr.Append(delimiter);
                        }
                    }
                    else
                    {
                        if (collection.Count == idx)
                        {
                            if (extractedStr.Length > 0)
                            {
                                // Example: items "a","b","" with ";" build "a;b;" and then trim it
                                // to "a;b". An empty item in the middle still leaves a doubled
                                // delimiter.
                                extractedStr.Remove(extractedStr.Length - delimiter.Length, delimiter.Length);
                            }
                        }
                    }
                    idx++;
                }
            }
            return extractedStr.ToString();
        }

        /// <summary>
        /// converts the items to hash set of strings given a comparer.
        /// </summary>
        /// <typeparam name="T">the item type of entries in the collection</typeparam>
        /// <param name="collection">parameter collection</param>
        /// <param name="conv">if needed, a convertor to convert item T to string</param>
        /// <param name="comparer">comparer object</param>
        /// <returns>hash set of strings.</returns>
        public static HashSet<String> ConvertItemsToHashSetStrings<T>(ICollection<T> collection,
            TypeConvertor<String, T> conv,
            StringComparer comparer)
        {
            HashSet<String> hashset = null;
            if (comparer == null)
            {
                // A null comparer gives null, not an empty set.
                return hashset;
            }
            hashset = new HashSet<string>(comparer);
            if (collection != null)
            {
                foreach (var val in collection)
                {
                    String s = String.Empty;
                    if (conv != null)
                    {
                        s = conv(val);
                    }
                    else
                    {
                        s = val.ToString();
                    }
                    if (!String.IsNullOrEmpty(s))
                    {
                        hashset.Add(s);
                    }
                }
            }
            return hashset;
        }

        public static ulong StringToUlong(String num)
        {
            ulong retVal = 0;
            if (!String.IsNullOrEmpty(num))
            {
                // Unparsable or negative input gives 0.
                ulong.TryParse(num, out retVal);
            }
            return retVal;
        }

        public static String IntToString(int num)
        {
            return num.ToString();
        }

        public static String IntToString(UInt32 num)
        {
            return num.ToString();
        }

        public static String StringConvertor(String str)
        {
            return str;
        }
    }
}
