/*
 * Gives a typed view of one Solr result document. The constructor passes the XML record node to
 * the SolrSharp SearchRecord base. Each property carries an IndexField attribute that names the
 * Solr field it pairs with. The backing fields start at sentinel values: Int32.MinValue for
 * integers, DateTime.MinValue for dates, empty lists for multi-valued fields and true for
 * alwaystrue. So a field that is never assigned can be told apart from a real zero or a real date.
 * Every property except Teaser is a plain get/set over its backing field.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using org.apache.solr.SolrSharp.Indexing;
using org.apache.solr.SolrSharp.Results;

namespace SolrIRPlugin.SolrResults
{
	public class DM2SolrSearchRecord : SearchRecord
	{
		private string teaser;
		private string contenttype;
		private string format;
		private string url;
		private string err;
		private bool cistate;
		private string mtmstr;
		private string afof;
		private string afln;
		private string afofstr;
		private string folder;
		private string pref;
		private string conv;
		private string lnks;
		private string lnkows;
		private string convidx;
		private string imsgid;
		private string atto;
		private string atts;
		private string attname;
		private string to;
		private string from;
		private string cc;
		private string bcc;
		private string tosmtp;
		private string fmsmtp;
		private string ccsmtp;
		private string bcsmtp;
		private string msgflags;
		private string dcflags;
		private string windcflags;
		private string cvex;
		private string xheader;
		private string id;
		/// <summary>
		/// The multi-valued fields start as empty lists, so reading them gives no null unless a
		/// caller sets null.
		/// </summary>
		private List<string> title = new List<string>();
		private List<string> language = new List<string>();
		/// <summary>
		/// Starts true, unlike the other bool field cistate, which starts false.
		/// </summary>
		private bool alwaystrue = true;
		/// <summary>
		/// Int32.MinValue marks "not set", so a real 0 from the index stays distinct from a missing
		/// value.
		/// </summary>
		private int size = Int32.MinValue;
		private int ver = Int32.MinValue;
		private int atyp = Int32.MinValue;
		private int ccn = Int32.MinValue;
		private int clid = Int32.MinValue;
		private int apid = Int32.MinValue;
		private int szkb = Int32.MinValue;
		/// <summary>
		/// DateTime.MinValue plays the same "not set" role for the three date fields.
		/// </summary>
		private DateTime crtm = DateTime.MinValue;
		private DateTime mtm = DateTime.MinValue;
		private int jid = Int32.MinValue;
		private int cijid = Int32.MinValue;
		private DateTime bktm = DateTime.MinValue;
		private int afid = Int32.MinValue;
		private List<string> tags = new List<string>();
		private List<string> tagusers = new List<string>();


		/// <summary>
		/// The XML record node goes straight to the base class, and this class does no parsing of
		/// its own.
		/// </summary>
		public DM2SolrSearchRecord(XmlNode xnRecord) : base(xnRecord) { }

		#region "Named Properties"
		[IndexField("title")]
		public List<string> Title
		{
			get { return title; }
			set { title = value; }
		}
		[IndexField("teaser")]
		public string Teaser
		{
			// Only reads are capped: a 1500-character teaser is stored whole and returned as its
			// first 1024 characters. Null and short values are returned unchanged.
			get { return teaser != null && teaser.Length > 1024 ? teaser.Substring(0, 1024) : teaser; }
			set { teaser = value; }
		}
		[IndexField("contenttype")]
		public string ContentType
		{
			get { return contenttype; }
			set { contenttype = value; }
		}
		[IndexField("format")]
		public string Format
		{
			get { return format; }
			set { format = value; }
		}
		[IndexField("language")]
		public List<string> Language
		{
			get { return language; }
			set { language = value; }
		}
		[IndexField("url")]
		public string Url
		{
			get { return url; }
			set { url = value; }
		}
		/// <summary>
		/// Defaults to true when nothing assigns it.
		/// </summary>
		[IndexField("alwaystrue")]
		public bool AlwaysTrue
		{
			get { return alwaystrue; }
			set { alwaystrue = value; }
		}
		[IndexField("size")]
		public int Size
		{
			get { return size; }
			set { size = value; }
		}
		/// <summary>
		/// Exposes the "ver" field. Like the other int properties, it reads Int32.MinValue until
		/// assigned.
		/// </summary>
		[IndexField("ver")]
		public int Version
		{
			get { return ver; }
			set { ver = value; }
		}
		[IndexField("atyp")]
		public int ApplicationType
		{
			get { return atyp; }
			set { atyp = value; }
		}
		[IndexField("ccn")]
		public int CommcellNumber
		{
			get { return ccn; }
			set { ccn = value; }
		}
		[IndexField("clid")]
		public int ClientId
		{
			get { return clid; }
			set { clid = value; }
		}
		[IndexField("apid")]
		public int ApplicationId
		{
			get { return apid; }
			set { apid = value; }
		}
		[IndexField("err")]
		public string Error
		{
			get { return err; }
			set { err = value; }
		}

		//Content Indexing
		[IndexField("cistate")]
		public bool CIState
		{
			get { return cistate; }
			set { cistate = value; }
		}
		[IndexField("szkb")]
		public int SizeKB
		{
			get { return szkb; }
			set { szkb = value; }
		}
		/// <summary>
		/// Dates read DateTime.MinValue until assigned, so check for it before comparing or
		/// formatting.
		/// </summary>
		[IndexField("crtm")]
		public DateTime CreateTime
		{
			get { return crtm; }
			set { crtm = value; }
		}
		[IndexField("mtm")]
		public DateTime ModifyTime
		{
			get { return mtm; }
			set { mtm = value; }
		}
		/// <summary>
		/// A string field kept separately from the DateTime ModifyTime and mapped to "mtmstr", so
		/// setting one does not update the other.
		/// </summary>
		[IndexField("mtmstr")]
		public string ModifyTimeString
		{
			get { return mtmstr; }
			set { mtmstr = value; }
		}
		[IndexField("jid")]
		public int JobId
		{
			get { return jid; }
			set { jid = value; }
		}
		[IndexField("cijid")]
		public int CIJobId
		{
			get { return cijid; }
			set { cijid = value; }
		}
		[IndexField("bktm")]
		public DateTime BackupTime
		{
			get { return bktm; }
			set { bktm = value; }
		}
		[IndexField("afid")]
		public int ArchiveFileId
		{
			get { return afid; }
			set { afid = value; }
		}
		[IndexField("afof")]
		public string ArchiveFileOF
		{
			get { return afof; }
			set { afof = value; }
		}
		[IndexField("afln")]
		public string ArchiveFileLN
		{
			get { return afln; }
			set { afln = value; }
		}
		[IndexField("afofstr")]
		public string ArchiveFileOFString
		{
			get { return afofstr; }
			set { afofstr = value; }
		}
		[IndexField("folder")]
		public string Folder
		{
			get { return folder; }
			set { folder = value; }
		}
		[IndexField("pref")]
		public string Preference
		{
			get { return pref; }
			set { pref = value; }
		}
		[IndexField("conv")]
		public string Conv
		{
			get { return conv; }
			set { conv = value; }
		}
		[IndexField("lnks")]
		public string Lnks
		{
			get { return lnks; }
			set { lnks = value; }
		}
		[IndexField("lnkows")]
		public string Lnkows
		{
			get { return lnkows; }
			set { lnkows = value; }
		}
		[IndexField("convidx")]
		public string ConvIdx
		{
			get { return convidx; }
			set { convidx = value; }
		}

		[IndexField("imsgid")]
		public string ImsgId
		{
			get { return imsgid; }
			set { imsgid = value; }
		}
		[IndexField("atto")]
		public string Atto
		{
			get { return atto; }
			set { atto = value; }
		}
		[IndexField("atts")]
		public string Atts
		{
			get { return atts; }
			set { atts = value; }
		}
		[IndexField("attname")]
		public string AttName
		{
			get { return attname; }
			set { attname = value; }
		}
		[IndexField("to")]
		public string To
		{
			get { return to; }
			set { to = value; }
		}
		[IndexField("from")]
		public string From
		{
			get { return from; }
			set { from = value; }
		}
		[IndexField("cc")]
		public string CC
		{
			get { return cc; }
			set { cc = value; }
		}
		[IndexField("bcc")]
		public string BCC
		{
			get { return bcc; }
			set { bcc = value; }
		}
		[IndexField("tosmtp")]
		public string ToSMTP
		{
			get { return tosmtp; }
			set { tosmtp = value; }
		}
		[IndexField("fmsmtp")]
		public string FromSMTP
		{
			get { return fmsmtp; }
			set { fmsmtp = value; }
		}
		[IndexField("ccsmtp")]
		public string CCSMTP
		{
			get { return ccsmtp; }
			set { ccsmtp = value; }
		}
		[IndexField("bcsmtp")]
		public string BCSMTP
		{
			get { return bcsmtp; }
			set { bcsmtp = value; }
		}
		/// <summary>
		/// Maps to the "msgflags" field, as the attribute states.
		/// </summary>
		[IndexField("msgflags")]
		public string MagFlags
		{
			get { return msgflags; }
			set { msgflags = value; }
		}
		[IndexField("dcflags")]
		public string DCFlags
		{
			get { return dcflags; }
			set { dcflags = value; }
		}
		[IndexField("windcflags")]
		public string WinDCFlags
		{
			get { return windcflags; }
			set { windcflags = value; }
		}
		[IndexField("tags")]
		public List<string> Tags
		{
			get { return tags; }
			set { tags = value; }
		}
		[IndexField("tagusers")]
		public List<string> TagUsers
		{
			get { return tagusers; }
			set { tagusers = value; }
		}

		[IndexField("cvex")]
		public string CVEx
		{
			get { return cvex; }
			set { cvex = value; }
		}

		[IndexField("xheader")]
		public string XHeader
		{
			get { return xheader; }
			set { xheader = value; }
		}
		//System properties
		[IndexField("id")]
		public string Id
		{
			get { return id; }
			set { id = value; }
		}
		#endregion
	}
}
