/*
 * Turns the bracket markup and smiley codes users type into forum text into HTML. replaceTags
 * handles markup: it first hands the text to replaceIMGTags, then swaps the paired text tags.
 * replaceIMGTags rewrites image tags one at a time, checking each host with isPublicHost before
 * fetching the picture to learn its size. Smileys go through either replaceSmileys, a fixed list
 * of codes, or replaceSmileys_new, which reads code and file pairs from the smilisar table and
 * keeps them in the ASP.NET cache. Of these methods, only replaceSmileys_new touches the database
 * fields.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Configuration;
using System.Net;
using System.IO;
using System.Drawing;
using System.Web;
using System.Web.Caching;
using System.Collections;
using System.Text.RegularExpressions;

namespace foruminaspnet 
{
	/// <summary>
	/// Summary description for extraFunctions.
	/// </summary>
	public class extraFunctions
	{

		public extraFunctions()
		{
		}

		// ------- SqlConnection -------
		OleDbConnection objConn = new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);

		/// <summary>
		/// Working state for the database read in replaceSmileys_new; that method opens and closes
		/// the connection above inside each cache miss.
		/// </summary>
		string sql;
		OleDbDataReader dr;
		OleDbCommand cmd;

		/// <summary>
		/// Rewrites image tags first, then tabs, the paired text tags, links and [hr]. A paired tag
		/// is converted only when its opening form occurs and its closing form first occurs at
		/// index 4 or later. Then every occurrence of both forms is replaced, paired or not.
		/// Example: in "[b]x[/b]" the closing tag is at 4, so it becomes "&lt;b&gt;x&lt;/b&gt;",
		/// while "[b][/b]" (closing at 3) stays as typed.
		/// </summary>
		public string replaceTags(string strK)
		{
			strK = replaceIMGTags(strK);
			// Each tab becomes four non-breaking spaces, so the indent survives HTML whitespace
			// collapsing.
			if ((strK.IndexOf("\t"))>-1)
				strK = strK.Replace("\t","&nbsp;&nbsp;&nbsp;&nbsp;");

			// bold
			if ((strK.IndexOf("[b]")) > -1 && (strK.IndexOf("[/b]")) > 3)
			{
				strK = strK.Replace("[b]", "<b>");
				strK = strK.Replace("[/b]", "</b>");
			}
			// italics
			if ((strK.IndexOf("[i]")) > -1 && (strK.IndexOf("[/i]")) > 3)
			{
				strK = strK.Replace("[i]", "<i>");
				strK = strK.Replace("[/i]", "</i>");
			}
			// quote
			if ((strK.IndexOf("[quote]")) > -1 && (strK.IndexOf("[/quote]")) > 3)
			{
				// Quotes get the same italic markup as [i] and nothing else marks them out.
				strK = strK.Replace("[quote]", "<i>");
				strK = strK.Replace("[/quote]", "</i>");
			}
			// code tags for better format presentation in "code listing"
			if ((strK.IndexOf("[code]")) > -1 && (strK.IndexOf("[/code]")) > 3)
			{
				// pre keeps the spacing and line breaks of pasted code.
				strK = strK.Replace("[code]", "<pre>");
				strK = strK.Replace("[/code]", "</pre>");
			}
			// underline
			if ((strK.IndexOf("[u]")) > -1 && (strK.IndexOf("[/u]")) > 3)
			{
				strK = strK.Replace("[u]", "<u>");
				strK = strK.Replace("[/u]", "</u>");
			}
			// URL
			if ((strK.IndexOf("[url]")) >= 0 && (strK.IndexOf("[/url]")) > 10)
			{
				// The closing tag must start past index 10, so "[url]abcdef[/url]" (closing at 11)
				// is linked but "[url]abc[/url]" is not. The lazy match pairs each [url] with the
				// next [/url], and Singleline lets the address span line breaks. Every link shows
				// the same fixed bold text and opens in a new window.
				strK = Regex.Replace(strK, @"\[url\](.*?)\[/url\]", m => "<a href=\"" + CommonFunctions.fixa_url(m.Groups[1].Value) + "\" target=_blank><b>» L&auml;nk</b></a>", RegexOptions.Singleline);
			}
			// HR
			if ((strK.IndexOf("[hr]")) > -1)
				strK = strK.Replace("[hr]", "<hr noshade size=1>");

			return strK;
		}
		/// <summary>
		/// Converts the first [img]address[/img] pair into a linked image, then calls itself while
		/// another complete pair remains, so each call handles one tag. Nothing is converted while
		/// an empty "[img][/img]" appears anywhere in the text.
		/// </summary>
		public string replaceIMGTags(string strK)
		{
			int start = 0;
			int end = 0;
			string imageurl = "";
			bool replaced = false;
			if ((strK.IndexOf("[img]")) > -1 && (strK.IndexOf("[/img]")) > 5 && (strK.IndexOf("[img][/img]")) < 0)
			{
				// start of url
				start = strK.IndexOf("[img]") + 5;
				// end av url
				end = strK.IndexOf("[/img]");
				// The first [/img] must come after the first [img]. If it comes earlier, nothing
				// changes, replaced stays false and the recursion stops.
				if (end > start)
				{
					// url
					imageurl = strK.Substring(start, (end - start));
					string height = "";
					string analyse = "";
					HttpWebRequest URLcheck;
					WebResponse resp;
					Stream strm;
					Image mBitmap;
					// Any exception in this block is swallowed, for example an unresolvable host,
					// a non-HTTP scheme (the as cast then yields null) or a body that is not an
					// image. The tag is still converted, just without a height limit or size note.
					try
					{
						// only pictures on public http addresses are looked at, and no redirect is followed
						URLcheck = WebRequest.Create(imageurl) as HttpWebRequest;
						// Redirects are not followed, so the picture is read from the same host
						// name that isPublicHost checked.
						URLcheck.AllowAutoRedirect = false;
						// The whole using chain hangs on this if: for a host that is not public,
						// no request is sent and height stays empty.
						if (isPublicHost(URLcheck.RequestUri.DnsSafeHost))
						using (resp = URLcheck.GetResponse())
						using (strm = resp.GetResponseStream())
						using (mBitmap = System.Drawing.Image.FromStream(strm))
						if (mBitmap.Height > 100)
						{
							// Pictures taller than 100 pixels are shown 100 high, and the link
							// title gets a note with the original width and height. Shorter ones
							// keep their own size.
							height = " height=100 ";
							analyse = analyse + "\rBilden har skalats ned.\rOriginalmått: " + Convert.ToString(mBitmap.Width) + "px * " + Convert.ToString(mBitmap.Height) + "px";
						}
					}
					catch
					{
					}

					// Cuts out the whole tag, from the [img] index (start - 5) through the end of
					// [/img] (end + 6). Example: with [img] at 0 and address "abc", start is 5,
					// end is 8 and 14 characters are removed.
					strK = strK.Remove((start - 5), ((end + 6) - (start - 5)));
					
					// The same address, passed through CommonFunctions.fixa_url, serves as both
					// the link target and the image source. The title holds a fixed hint plus any
					// size note.
					strK = strK.Insert((start - 5),"<a href=\"" + CommonFunctions.fixa_url(imageurl) + "\" target=_blank title=\"Klicka på bilden så öppnas den i nytt fönster i originalstorlek. " + analyse + "\"><img src=\"" + CommonFunctions.fixa_url(imageurl) + "\" align=absmiddle " + height + " hspace=0 vspace=8 border=0 /></a>");
					replaced = true;
				}
			}
			// Recurses only after a replacement and on the same three conditions as above, so
			// there is one level of recursion, and at most one fetch, per image tag.
			if (replaced && (strK.IndexOf("[img]")) > -1 && (strK.IndexOf("[/img]")) > 5 && (strK.IndexOf("[img][/img]")) < 0)
				strK = replaceIMGTags(strK);

			return strK;
		}
		/// <summary>
		/// Returns false when any address the host resolves to is loopback, IPv6 link-local or
		/// site-local, in fc00::/7, or in the IPv4 blocks 0/8, 10/8, 127/8, 169.254/16, 172.16/12
		/// or 192.168/16; otherwise it returns true. A failed lookup throws, and the catch in
		/// replaceIMGTags absorbs it.
		/// </summary>
		private bool isPublicHost(string host)
		{
			foreach (IPAddress ip in Dns.GetHostAddresses(host))
			{
				byte[] b = (ip.IsIPv4MappedToIPv6 ? ip.MapToIPv4() : ip).GetAddressBytes();
				if (IPAddress.IsLoopback(ip) || ip.IsIPv6LinkLocal || ip.IsIPv6SiteLocal || (b.Length == 16 && (b[0] & 0xfe) == 0xfc) || (b.Length == 4 && (b[0] == 0 || b[0] == 10 || b[0] == 127 || (b[0] == 169 && b[1] == 254) || (b[0] == 172 && b[1] >= 16 && b[1] < 32) || (b[0] == 192 && b[1] == 168))))
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Replaces smiley codes using pairs from the smilisar table. The pairs are loaded on a
		/// cache miss and kept in the ASP.NET cache under a fixed key, so later calls skip the
		/// database.
		/// </summary>
		public string replaceSmileys_new(string strK)
		{

			string CACHESMILEYARRAYLIST = "PLAN9_SMILEYS_ARRAYLIST";
			string[] CODESANDFILENAMES;
			// The as cast yields null when the key is absent or has expired, which triggers a
			// reload below.
			ArrayList smileys = System.Web.HttpContext.Current.Cache.Get(CACHESMILEYARRAYLIST) as ArrayList;
			//do we need to load the ArrayList we stored in cache ?

			
			if (smileys == null)
			{
				ArrayList SLIST = new ArrayList();
				sql="SELECT code,filename FROM smilisar ORDER BY ID";
				cmd=new OleDbCommand(sql,objConn);
				// The connection is opened only on a cache miss and closed once every row has been
				// read.
				objConn.Open();
				dr=cmd.ExecuteReader();
				while(dr.Read())
				{
					// Rows with a null code or file name are skipped, so every stored entry has
					// both parts.
					if (!dr.IsDBNull(0) && !dr.IsDBNull(1))
					{
						// Each pair is stored as one string joined by | and is split apart again
						// below.
						SLIST.Add( dr.GetString(0) +"|"+ dr.GetString(1));
					}
				}
				objConn.Close();
				// DateTime.MaxValue means no fixed expiry, so the list is dropped after 180
				// minutes without use. Cache.Add keeps an entry that another request stored first,
				// while this call still uses the list it just read.
				System.Web.HttpContext.Current.Cache.Add(CACHESMILEYARRAYLIST, SLIST, null, System.DateTime.MaxValue, TimeSpan.FromMinutes(180), System.Web.Caching.CacheItemPriority.Default, null);
				smileys=SLIST;
			}

			foreach (string row in smileys )
			{
				// Splits at the first | only: ":beer:|icon_beer.gif" gives ":beer:" and
				// "icon_beer.gif", and a file name containing | stays whole.
				CODESANDFILENAMES = row.Split("|".ToCharArray(),2);
			
				// Codes are applied in ID order, so when one code is part of a longer one,
				// whichever has the lower ID is replaced first.
				if(strK.IndexOf(CODESANDFILENAMES[0]) >=0)
				{
					// The tag uses a path relative to the page's folder and the file name exactly
					// as stored.
					strK = strK.Replace(CODESANDFILENAMES[0],"<img src=images/" + CODESANDFILENAMES[1] +" valign=absmiddle hspace=2>");
					
				}
			}
			
			return strK;
		}
		// Canges text strings to graphical smiles
		public string replaceSmileys(string strK)
		{
			// Each code is replaced in turn with an ordinal, case-sensitive String.Replace, so the
			// order of these lines decides overlaps. Some paths start with /images and others with
			// images, so the latter resolve relative to the page.
			strK = strK.Replace(";-)", "<img src=/images/smiley5.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":-)", "<img src=/images/smiley1.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":=)", "<img src=/images/smiley1.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":-(", "<img src=/images/smiley2.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":=(", "<img src=/images/smiley2.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":-P", "<img src=/images/smiley6.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":-?", "<img src=images/icon_confused.gif align=absmiddle hspace=2>");
			// The spaced form runs before " lol" and "lol " so that both spaces are consumed: "ha
			// lol ha" becomes "ha<img>ha".
			strK = strK.Replace(" lol ", "<img src=images/icon_lol.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":lol:", "<img src=images/icon_lol.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":LOL:", "<img src=images/icon_lol.gif align=absmiddle hspace=2>");
			strK = strK.Replace("\nlol", "<img src=images/icon_lol.gif align=absmiddle hspace=2>");
			strK = strK.Replace(" lol", "<img src=images/icon_lol.gif align=absmiddle hspace=2>");
			strK = strK.Replace("lol ", "<img src=images/icon_lol.gif align=absmiddle hspace=2>");
			strK = strK.Replace("lol\n", "<img src=images/icon_lol.gif align=absmiddle hspace=2>");
			strK = strK.Replace(" LOL ", "<img src=images/icon_lol.gif align=absmiddle hspace=2>");
			strK = strK.Replace("LOL ", "<img src=images/icon_lol.gif align=absmiddle hspace=2>");
			strK = strK.Replace(" LOL", "<img src=images/icon_lol.gif align=absmiddle hspace=2>");
			strK = strK.Replace("\nLOL", "<img src=images/icon_lol.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":eek:", "<img src=images/icon_eek.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":-O", "<img src=images/icon_eek.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":eek2:", "<img src=images/icon_eek2.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":eek3:", "<img src=images/icon_eek3.gif align=absmiddle hspace=2>");
			strK = strK.Replace("8-)", "<img src=images/icon_cool.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":roll:", "<img src=images/icon_rolleyes.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":evil:", "<img src=images/icon_evil.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":mad:", "<img src=images/icon_devil.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":blush:", "<img src=images/blush.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":sad:", "<img src=images/icon_cry.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":frown:", "<img src=images/icon_frown.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":bounce:", "<img src=images/icon_bounce.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":9:", "<img src=images/plan9smiley_small.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":plan 9:", "<img src=images/plan9smiley.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":9...:", "<img src=images/plan9_ANI.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":HS:", "<img src=images/HS.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":R:", "<img src=images/Rottissmily.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":T:", "<img src=images/toba_dgl_anim_gif.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":I:", "<img src=images/Iceman.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":M:", "<img src=images/DeadMeat.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":J:", "<img src=images/josey.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":SP:", "<img src=images/smurfprincess.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":TD:", "<img src=images/tyler.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":O:", "<img src=images/orloff.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":SH:", "<img src=images/shade.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":B:", "<img src=images/bure.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":DEG:", "<img src=images/degen.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":BOBBA:", "<img src=images/icon_bobba.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":mighty:", "<img src=images/icon_mighty.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":ix:", "<img src=images/icon_lx.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":Timon:", "<img src=images/icon_timon.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":TI:", "<img src=images/icon_timon.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":Rotten:", "<img src=images/icon_rotten_beer.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":arn:", "<img src=images/icon_arn.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":xad:", "<img src=images/icon_xad.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":buggen:", "<img src=images/icon_starbug.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":S:", "<img src=images/spock.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":F:", "<img src=images/icon_freguz.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":Orp:", "<img src=images/icon_orp.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":Ma:", "<img src=images/icon_madrigal.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":Ha:", "<img src=images/icon_hawke.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":saint:", "<img src=images/helgon.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":beer:", "<img src=images/icon_beer.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":applause:", "<img src=images/icon_applause.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":dance:", "<img src=images/icon_dance.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":swear:", "<img src=images/icon_swear.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":guitar:", "<img src=images/icon_guitar.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":airguitar:", "<img src=images/icon_airguitar.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":buttrock:", "<img src=images/icon_buttrock.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":hubba:", "<img src=images/icon_hubba.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":shame:", "<img src=images/icon_shame.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":crash:", "<img src=images/icon_crash.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":bowdown:", "<img src=images/icon_bowdown.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":sprattel:", "<img src=images/icon_sprattel.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":banana:", "<img src=images/icon_banana.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":hajd:", "<img src=images/icon_hajd.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":trollan:", "<img src=images/icon_trollan.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":miss:", "<img src=images/icon_dementia.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":kiss:", "<img src=images/icon_kiss.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":prettykiss:", "<img src=images/icon_prettykiss.gif align=absmiddle hspace=2>");
			// This code uses the digit zero and is distinct from ":-O" with a letter O, which maps
			// to another image.
			strK = strK.Replace(":-0", "<img src=/images/smiley3.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":-D", "<img src=images/icon_biggrin.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":angry:", "<img src=images/icon_angry.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":slap:", "<img src=images/icon_slap.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":burn:", "<img src=images/icon_burn.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":bday:", "<img src=images/icon_bday.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":computing:", "<img src=images/icon_computing.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":drink:", "<img src=images/icon_drink.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":finger:", "<img src=images/icon_finger.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":food:", "<img src=images/icon_food.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":moona:", "<img src=images/icon_moona.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":puke:", "<img src=images/icon_puke.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":read:", "<img src=images/icon_read.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":roll2:", "<img src=images/icon_roll2.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":sigh:", "<img src=images/icon_sigh.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":shrug:", "<img src=images/icon_shrug.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":sing:", "<img src=images/icon_sing.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":wavey:", "<img src=images/icon_wavey.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":whip:", "<img src=images/icon_whip.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":punch:", "<img src=images/icon_punch.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":slurp:", "<img src=images/icon_slurp.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":puke2:", "<img src=images/icon_puke2.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":zzz:", "<img src=images/icon_zzz.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":hearts:", "<img src=images/icon_hearts.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":banghead:", "<img src=images/icon_banghead.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":hugs:", "<img src=images/icon_hugs.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":crying:", "<img src=images/icon_crying.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":ms:", "<img src=images/icon_cpu.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":suspicious:", "<img src=images/icon_suspicious.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":santa:", "<img src=images/icon_santa.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":music:", "<img src=images/icon_music.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":surprise:", "<img src=images/icon_surprise.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":band:", "<img src=images/icon_band.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":burger:", "<img src=images/icon_burgar.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":yawn:", "<img src=images/icon_yawn.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":coffee:", "<img src=images/icon_kaffe.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":fart:", "<img src=images/icon_fart.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":G:", "<img src=images/icon_grizzly.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":sulk:", "<img src=images/icon_sulk.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":censur:", "<img src=images/icon_censored.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":-/", "<img src=images/icon_resigned.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":fikar:", "<img src=images/icon_fikar.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":dance2:", "<img src=images/icon_dance2.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":biter:", "<img src=images/icon_biter.gif align=absmiddle hspace=2>");
			strK = strK.Replace("8-]", "<img src=images/icon_cool_shades.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":blomma:", "<img src=images/icon_blomma.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":gym:", "<img src=images/icon_gym.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":kaffekopp:", "<img src=images/icon_kaffekopp.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":looloo:", "<img src=images/icon_looloo.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":pannkaka:", "<img src=images/icon_pannkaka.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":present:", "<img src=images/icon_present.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":ringa:", "<img src=images/icon_ringa.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":tarta:", "<img src=images/icon_tarta.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":riddare:", "<img src=images/icon_bud.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":bad:", "<img src=images/icon_bad.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":angel:", "<img src=images/icon_angel.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":borsta:", "<img src=images/icon_borsta.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":golf:", "<img src=images/icon_golf.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":f1:", "<img src=images/icon_f1.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":afro:", "<img src=images/icon_afro.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":avtal:", "<img src=images/icon_avtal.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":ambivalent:", "<img src=images/icon_ambivalent.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":fest:", "<img src=images/icon_fest.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":gramse:", "<img src=images/icon_gramse.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":frugan:", "<img src=images/icon_rant.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":rofl:", "<img src=images/icon_rofl.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":latino:", "<img src=images/icon_latino.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":giallo:", "<img src=images/icon_giallo.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":hijack:", "<img src=images/icon_hijack.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":fotboll:", "<img src=images/icon_fotboll.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":soffpotatis:", "<img src=images/icon_soffpotatis.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":mcrule:", "<img src=images/icon_mcrule.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":dance3:", "<img src=images/icon_dance3.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":maxrule:", "<img src=images/icon_maxrule.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":stampa:", "<img src=images/icon_stampa.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":aciiid:", "<img src=images/icon_aciiid.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":mortuus:", "<img src=images/icon_mortuus.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":teglad:", "<img src=images/icon_teglad.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":Ra:", "<img src=images/icon_razor.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":Te:", "<img src=images/icon_terminator.gif align=absmiddle hspace=2>");
			// ":Sh:" and ":SH:" are separate codes with different images because matching is
			// case-sensitive.
			strK = strK.Replace(":Sh:", "<img src=images/icon_shrike.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":loke:", "<img src=images/icon_loke.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":weezo:", "<img src=images/icon_weezo.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":grey:", "<img src=images/icon_grey.gif align=absmiddle hspace=2>");
			strK = strK.Replace(":poker:", "<img src=images/icon_poker.gif align=absmiddle hspace=2>");
			
			// Text that contains none of the listed codes comes back unchanged.
			return strK;
		}

	
	}
}
