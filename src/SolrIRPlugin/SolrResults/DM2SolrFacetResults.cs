/*
 * Turns one Solr facet XML node into (value, count) pairs in the inherited Facets list. The
 * constructor records the field name and facet type, then calls PopulateFacets, so Facets is
 * filled once the object exists. A query facet yields a single pair: its query text is split from
 * the facet name, and the count is read from the node's first child. Range and field facets read
 * every "int" child, and counts for names that differ only in letter case are added together.
 */
using System;
using System.Collections.Generic;
using org.apache.solr.SolrSharp.Results;
using org.apache.solr.SolrSharp.Configuration;
using org.apache.solr.SolrSharp.Indexing;
using DM2WebLib;
using System.Xml;

namespace SolrIRPlugin.SolrResults
{
	public class DM2SolrFacetResults : FacetResults<string>
	{
		string _facetName;
		DM2SolrFacetType _facetType;
		const string EXCLUDE_QUERY_TAG = "{!edismax ex=cvquery}";
		public DM2SolrFacetResults(string fieldname, DM2SolrFacetType facetType, System.Xml.XmlNode xn) : base(fieldname, xn)
		{
			_facetName = fieldname;
			_facetType = facetType;
			PopulateFacets(xn);
		}

		void PopulateFacets(XmlNode xn)
		{
			bool isQueryFacetAdded = false;
			if (xn.ChildNodes == null || xn.ChildNodes.Count == 0)
				return;
			// Example: "{!edismax ex=cvquery}foo:bar" sets the name to "queryfacet" and the query
			// to "foo:bar". "{!x}(size:[0 TO 10])" becomes "size:[0 TO 10]", which gives the name
			// "size" and the query "0 TO 10".
			if (_facetType == DM2SolrFacetType.QUERY && xn.ChildNodes.Count > 0)
			{
				xn = xn.ChildNodes[0];
				if (xn != null)
				{
					var queryString = _facetName;
					string query = null;
					if (queryString.StartsWith(EXCLUDE_QUERY_TAG))
					{
						_facetName = "queryfacet";
						query = queryString.Substring(queryString.IndexOf('}') + 1);
					}
					else
					{
						if (queryString.StartsWith("{"))
							queryString = queryString.Substring(queryString.IndexOf("}") + 1);
						queryString = queryString.Trim('(', ')');
						_facetName = queryString.Substring(0, queryString.IndexOf(":"));
						query = queryString.Substring(queryString.IndexOf(":") + 1);
						query = query.Trim('[', ']', '{', '}', '"');
					}
					// The count is the Value of the first child node, converted to an int.
					var count = Convert.ToInt32(xn.Value);
					Facets.Add(new KeyValuePair<string, int>(query, count));
					isQueryFacetAdded = true;
				}
			}
			else if (_facetType == DM2SolrFacetType.RANGE)
			{
				// For a range facet the counts sit one level lower, so the loop below reads the
				// children of this first child.
				xn = xn.ChildNodes[0];
			}
			if (!isQueryFacetAdded)
			{
				// The dictionary ignores letter case, so "PDF" 3 and "pdf" 2 end as one entry with
				// the count 5.
				Dictionary<string, int> lstfacetByNames = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);

				foreach (XmlNode node in xn.ChildNodes)
				{
					if (node.Name == "int")
					{
						string name = node.Attributes["name"].Value;
						int valInt = Convert.ToInt32(node.Attributes["name"].OwnerElement.InnerText);

						if (lstfacetByNames.ContainsKey(name))
						{
							if (lstfacetByNames[name] < valInt)
							{
								valInt = lstfacetByNames[name] + valInt;
								lstfacetByNames.Remove(name);
								lstfacetByNames.Add(name, valInt);
							}
							else
							{
								lstfacetByNames[name] = lstfacetByNames[name] + valInt;
							}
						}
						else
						{
							lstfacetByNames.Add(name, valInt);
						}
					}
				}
				if (lstfacetByNames != null && lstfacetByNames.Count > 0)
				{
					foreach (var kvpFaceted in lstfacetByNames)
					{
						Facets.Add(kvpFaceted);
					}
				}
			}
		}

		/// <summary>
		/// This can differ from the constructor's fieldname, because query facets replace it with
		/// the parsed field name or with "queryfacet".
		/// </summary>
		public string Name { get { return _facetName; } }
		public DM2SolrFacetType Type { get { return _facetType; } }
		protected override string InitFacetObject(object key)
		{
			return key.ToString();
		}
	}
}
