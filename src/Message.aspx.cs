/*
 * Shows one forum post or a whole thread, or up to 50 search hits, by filling a shared DataSet
 * that Repeater1 binds to, and handles poll votes and admin actions on the shown post. Page_Load
 * sends users with no plan9id to login. It then runs load_data and setup when an id is given, or
 * load_searchQuery when searchQuery is present. Both loaders build a DataTable with the same
 * fourteen string columns, set the page fields pid, pidxx and lockimage as they go, and end by
 * passing a comma-joined visit list to Common.forum_user_update_visited. Postbacks from
 * PollOptions and the action list reach voteActivity and action_change, which InitializeComponent
 * wires up.
 */
namespace foruminaspnet
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Data.OleDb;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Configuration;

	public class Message : System.Web.UI.Page
	{
		protected extraFunctions Extras = new extraFunctions();	
		protected CommonFunctions Common = new CommonFunctions();

		private OleDbConnection objConn = new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);
		private string sql;
		private string vy = "";
		
		/// <summary>
		/// Falls back to an empty string when the name parameter is absent, so this field is never
		/// null.
		/// </summary>
		public string name = System.Web.HttpContext.Current.Request.QueryString["name"]!=null?System.Web.HttpContext.Current.Request.QueryString["name"].ToString():"";	
		public string lockimage = "";
		
		public string pid = ""; //store for message-parent id
		public string pidxx = "¤¤»"; //store for  print-page-index
		protected bool db_val = false;


		private string id;

		protected System.Web.UI.WebControls.Literal css_file;
		protected System.Web.UI.WebControls.Repeater Repeater1;
		protected System.Data.OleDb.OleDbDataReader Reader;
		protected System.Data.OleDb.OleDbDataReader SearchReader;
		protected System.Data.OleDb.OleDbDataAdapter DataAdapter;
		protected System.Data.OleDb.OleDbCommand cmd;
		protected System.Data.DataSet Results;
		protected System.Web.UI.WebControls.Literal ScriptOutput;
		protected System.Web.UI.WebControls.PlaceHolder AdminPanel;
		protected System.Web.UI.WebControls.DropDownList action;
		protected System.Web.UI.WebControls.TextBox parentId;
		protected System.Web.UI.WebControls.Label msg;
		protected System.Web.UI.WebControls.Label poll;
		protected System.Web.UI.WebControls.RadioButtonList PollOptions;
		

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Passing true to Redirect ends the request, so nothing below runs for a user with no
			// plan9id.
			if (Common.Get_plan9id()=="")
			{
				Response.Redirect("login.aspx", true); 
			}


			if (Request.QueryString["id"]!=null && Request.QueryString["id"]!="")
			{
				if (Request.QueryString["id"]!="")
				{
					// DataBind must follow load_data because load_data assigns
					// Repeater1.DataSource; setup runs after loading, so any action it executes
					// sees the page already filled.
					load_data(Request.QueryString["id"].ToString());
					
					setup();
					
					this.DataBind();
				}
			}else
				if (Request.QueryString["searchQuery"]!=null)
			{
				// Appending "" turns a missing name into "" for the comparison. A search runs when
				// either the query or the name is non-empty.
				if (Request.QueryString["searchQuery"]!="" || (Request.QueryString["name"]+"")!="")
				{
					load_searchQuery(Request.QueryString["searchQuery"].ToString(), Request.QueryString["name"]);
					this.DataBind();
				}
				// The redirect to Search.aspx happens only when both searchQuery and name are
				// empty. An empty query with a name still searches by name alone.
				if (Request.QueryString["searchQuery"]=="")
				{
					if (Request.QueryString["name"]=="" || Request.QueryString["name"]==null)
					{
						Response.Redirect("Search.aspx");
					}
				}
			}
		}

		protected void setup()
		{
			// "refresh" also goes on to action_execute below, because every action value is passed
			// there once the user is logged in.
			if (Request.QueryString["action"]!=null)
			{
				if (Request.QueryString["action"]=="refresh")
				{
					set_refresh();
				}
				if (Common.Get_plan9id()!="")
				{
					Common.action_execute(Request.QueryString["action"]);										
				}
			}

			if (Common.IsPlan9Admin())
			{
				AdminPanel.Visible = true;
			}
			else
			{
				AdminPanel.Visible = false;
			}
			return;
		}

		/// <summary>
		/// Writes a script into ScriptOutput that reloads frame index 2 of the parent with
		/// Thread.aspx?cache=off, so the thread list reflects the change.
		/// </summary>
		protected void set_refresh()
		{
			ScriptOutput.Text="<script Language=\"javascript\">"
				+"\n"
				+"parent.frames[2].window.document.location=\"Thread.aspx?cache=off\";"
				+"\n"
				+"</script>";
		}

		/// <summary>
		/// Loads the post, or in thread view the post and its replies. It applies the protected
		/// rule, fills Repeater1, bumps view counts on the first request and records the visit
		/// list.
		/// </summary>
		protected void load_data(string id)
		{
			// This culture is used only to parse strDate for each row. The edit date is parsed
			// with the server's current culture.
			System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(ConfigurationSettings.AppSettings["Culture"], false);
			string sqlUpd; //sql statement for Top-message view_count update
			string EditedStamp = ""; //post edited stamp

			try
			{
				// Round-tripping through int leaves only a normalized number for the SQL below,
				// e.g. " 042" becomes "42". Input that is not a number ends the response.
				int e = int.Parse(id);
				id = e.ToString();
			}
			catch 
			{
				Response.End();
			}

			parentId.Text = id;

			sqlUpd = "";
			string protectedok;
			string timestamps = "";

			DataTable myDataTable;
			DataRow myDataRow;

			int idx=0; //no of rows in result
			string post_current_page = "";



			// Rows with parentId 0 do not match, so for a top-level post parentId.Text keeps the
			// id set above.
			sql  = "SELECT parentId "
				+"FROM forum WHERE parentId > 0 AND id = " +  id;

			cmd  = new OleDbCommand(sql, objConn);
			objConn.Open();
			Reader = cmd.ExecuteReader();
			if (Reader.Read())
			{
				if (!Reader.IsDBNull(0)) parentId.Text = Reader.GetValue(0).ToString();
			}
			objConn.Close();

			// pid is the thread root: the parent's id for a reply (reply 57 under 12 gives "12")
			// and the post's own id otherwise.
			if (parentId.Text != "0") pid = parentId.Text;
			else pid = id;

			sql  = "SELECT strSubject,strMessage,protected,"
				+"strDate,viewed,strName,plan9id,id,parentId,poll_id,hasChild,strEditDate "
				+"FROM forum WHERE id = " +  id;

			sqlUpd = "UPDATE forum SET viewed = viewed + 1 WHERE id = " +  id;

			// Thread view selects the post plus every row whose parentId is this id, in id order,
			// bumps the view count of all of them, and fetches a post count for the visit list. In
			// single view post_current_page stays "".
			if (Common.IsBBvy() || Request.QueryString["vy"]!=null)
			{ 
				sql  = "SELECT strSubject,strMessage,protected,"
					+"strDate,viewed,strName,plan9id,id,parentId,poll_id,hasChild,strEditDate "
					+"FROM forum WHERE parentId = " + id + " OR id = " + id + " ORDER BY id";

				sqlUpd = "UPDATE forum SET viewed = viewed + 1 WHERE parentId = " + id + " OR id = " + id;
				
				post_current_page = Common.PostsPerParent(id);
			}

			// A "yes" post returns early for any privileged user, even an admin. Otherwise, users
			// who are neither admin nor privileged are stopped by "yes" or "half". An early return
			// leaves Repeater1 unbound, skips the view update and records no visit.
			protectedok = Common.ReturnStringFromTable("forum", "protected", "id", int.Parse(id));
			if (Common.IsPlan9Priviliged() && protectedok=="yes")
			{
				return;
			}
			if (!Common.IsPlan9Admin() && !Common.IsPlan9Priviliged())
			{
				if (protectedok=="yes" || protectedok=="half")
				{
					return;
				}
			}

			if  (protectedok=="half")
			{
				lockimage = "<img src='images/unlock.gif' width=9 height=11>&nbsp;";
			}
			if  (protectedok=="yes")
			{
				lockimage = "<img src='images/lock.gif' width=9 height=11>&nbsp;";
			}

			cmd  = new OleDbCommand(sql, objConn);

			objConn.Open();
			Reader = cmd.ExecuteReader();
			Results = new  DataSet();
			myDataTable = new DataTable("forum");

			myDataTable.Columns.Add("id");
			myDataTable.Columns.Add("strSubject");
			myDataTable.Columns.Add("strMessage");
			myDataTable.Columns.Add("protected");
			myDataTable.Columns.Add("strDate");
			myDataTable.Columns.Add("viewed");
			myDataTable.Columns.Add("strName");
			myDataTable.Columns.Add("plan9id");
			myDataTable.Columns.Add("parentId");
			myDataTable.Columns.Add("edit_link");
			myDataTable.Columns.Add("delete_link");
			myDataTable.Columns.Add("strEditDate");
			myDataTable.Columns.Add("pid");
			myDataTable.Columns.Add("pidx");
			
			// Appending "" turns a null name into "", so users with no name never get poll
			// handling.
			string voter_name = Common.Get_strName() + "";
			while (Reader.Read())
			{
				// Only the first row read can show a poll. Users who already voted, or who view an
				// outdated poll, get results HTML; everyone else gets the vote list from voting.
				if (idx==0 && !Reader.IsDBNull(9) && voter_name != "")
				{
					if (Common.IsVoter(Reader.GetValue(9).ToString(), voter_name) || Common.IsPollOutdated(Reader.GetValue(9).ToString()) )
					{
						//Display poll results.
						poll.Text = "<br>" + Common.message_get_poll(Reader.GetInt32(9).ToString(), Reader.GetValue(2).ToString() /*protected String */, Reader.GetString(0));
					}
					else
					{
						//Display the poll for voting.
						voting(Reader.GetValue(9).ToString());
					}
					poll.Visible = true;
				}


				myDataRow = myDataTable.NewRow();
				myDataRow["pid"] = pid;
				myDataRow["pidx"] = pidxx;
				myDataRow["strSubject"] = lockimage + Reader.GetString(0);
				// Smileys are replaced before tags, so tag replacement also sees the smiley
				// output.
				myDataRow["strMessage"] = Extras.replaceTags(Extras.replaceSmileys_new(Reader.GetString(1)));
				myDataRow["protected"] = Reader.GetString(2);
				// Parsed with the configured culture and written as yyyy-MM-dd HH:mm:ss, so rows
				// show the same format whatever the stored format.
				myDataRow["strDate"] = DateTime.Parse(Reader.GetValue(3).ToString() , ci).ToString("yyyy-MM-dd HH:mm:ss");


				myDataRow["viewed"] = Reader.GetValue(4).ToString();
				myDataRow["strName"] = Reader.GetString(5);
				myDataRow["plan9id"] =  Reader.GetValue(6).ToString();
				myDataRow["id"] = Reader.GetValue(7).ToString();
				myDataRow["parentId"] = Reader.GetValue(8).ToString();
				myDataRow["edit_link"] = "";
				myDataRow["delete_link"] = "";
				myDataRow["strEditDate"] = "";
				EditedStamp = "";

				// Edit and delete links appear only on rows whose plan9id matches the current
				// user. The delete link also needs hasChild to be non-null and not "1", so a post
				// with replies offers no delete here.
				if (Common.Get_plan9id() == Reader.GetValue(6).ToString())
				{
					//Owner edit/delete links
					myDataRow["edit_link"] = "&nbsp;&nbsp;|&nbsp;&nbsp;<a class=options href=newMessage.aspx?action=edit&Id=" + Reader.GetValue(7).ToString()+ "&parentId=" + Reader.GetValue(8).ToString() + "><b>Edit</b> <img src=images/edit.gif border=0 WIDTH=16 HEIGHT=11></a>";
					if(!Reader.IsDBNull(10) && Reader.GetValue(10).ToString() != "1")
					{
						myDataRow["delete_link"] = "&nbsp;&nbsp;|&nbsp;&nbsp;<a class=options href=\"javascript:della('" + Reader.GetValue(7).ToString()+ "');\"><b>Delete</b></a>";
					}
				}
				// If the parse on the first line fails, strEditDate and EditedStamp both stay "".
				// If it succeeds, EditedStamp takes the last four characters of the stored edit
				// value.
				if(!Reader.IsDBNull(11))
				{
					// 	Edited at: 12/11/03 20:19
					try
					{
						myDataRow["strEditDate"] = "<br><br><span style='font-size:90%;font-weight:normal'><i>* Post was edited: " +DateTime.Parse(Reader.GetValue(11).ToString()).ToString("yyyy-MM-dd HH:mm:ss");
						EditedStamp = Reader.GetString(11).Substring(Reader.GetString(11).Length -4 ,4);
					}catch
					{
						//Error parsing datetime	
					}
				}
				myDataTable.Rows.Add(myDataRow);

				//Collect the visited posts as "id_postcount_editstamp," for the user's visit status.
				timestamps = Reader.GetValue(7).ToString() + "_" + post_current_page + "_" + EditedStamp + "," + timestamps;
				// Entries are prepended, so the list ends up in reverse read order. With rows 12
				// then 57 and a post count of "2" it reads "57_2_,12_2_,".
				idx++;
			}
			Results.Tables.Add(myDataTable);
			objConn.Close();
			Results.AcceptChanges();
			Repeater1.DataSource = Results;
			Reader.Close();

			// View counts go up only on the first GET, not on poll or action postbacks. Errors are
			// swallowed so that a failed update still lets the page render.
			if (!IsPostBack) try
			{
				cmd = new OleDbCommand(sqlUpd, objConn);

				objConn.Open();
				cmd.ExecuteNonQuery();
				objConn.Close();				
			}
			catch
			{
			}
			Common.forum_user_update_visited(timestamps,  Common.Get_plan9id());
		}
		
		/// <summary>
		/// The poll row is read by position: column 2 is the topic and columns 3 to 12 hold up to
		/// ten option texts. Each option's value has the form "pollId_index", which voteActivity
		/// parses.
		/// </summary>
		protected void voting(string poll_id)
		{	//Looks up the poll, and creates a button list for each answer.
			const int c_start_at = 3;
			const int c_list_length = 10;
			
			OleDbConnection myConnection = new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);
			sql  = "SELECT * FROM poll WHERE Id = " + poll_id;

			OleDbCommand myCommand = new OleDbCommand(sql, myConnection);

			if ( myConnection.State != ConnectionState.Open )
				myConnection.Open();

			OleDbDataReader myReader = myCommand.ExecuteReader();
			if (myReader.Read())
			{
				//Check if the topic is defined. If it is, place it in the poll control. 
				if (!myReader.IsDBNull(2))
				{
					Literal q = new Literal();
					q.Text = "<br><span ><b>POLL</b></span><br><br><b>" + myReader.GetString(2) + "</b>";
					poll.Controls.Add(q);
				}

				//Set button list options
				PollOptions.Enabled = true;
				PollOptions.Visible = true;
				PollOptions.RepeatLayout = RepeatLayout.Table;
				// AutoPostBack makes picking an option post back at once, which raises
				// voteActivity.
				PollOptions.AutoPostBack = true;

				//Take each value for option and add it to the ButtonList; on a postback the view state holds them.
				if (!IsPostBack) for (int i = 0;i<=c_list_length-1;i++)
				{
					Context.Trace.Write("i: ", i.ToString());
					if (!myReader.IsDBNull(c_start_at+i))
					{
						if(myReader.GetString(c_start_at+i).Length >0)
						{
							ListItem li = new ListItem();
							li.Text = myReader.GetString(c_start_at+i);
							// The index is the column offset, not a count of added items, so
							// skipped empty options do not renumber the rest. Option 2 of poll 7
							// stays "7_2" even if option 1 is empty.
							li.Value = poll_id + "_" + i.ToString();
							PollOptions.Items.Add(li);
						}
					}
				}
				Label myHr = new Label();
				myHr.Text = "<br>";
				poll.Controls.Add(myHr);
			}
			myConnection.Close();
		}

		/// <summary>
		/// Runs up to 50 searches hits, newest id first, filtered by the search words, a name
		/// substring and Common.GetLevel. It echoes the terms and hit count, fills Repeater1 and
		/// records the visit list.
		/// </summary>
		protected  void load_searchQuery(string q, object n)
		{
			if (q == null && n == null) {return;}
			string nq = "";
			if(n != null){
				nq = n.ToString();
			}
			
			// Removes single quotes from q before q builds the WHERE clause and drives
			// highlighting.
			q = q.Replace("'", "");
			string prot = "";
			string timestamps = "";
			string EditedStamp = "";
			int idx=0;

			Response.Write("Search word: <b> " + Server.HtmlEncode(q) + " " + Server.HtmlEncode(nq) + "</b>&nbsp;&nbsp;(max 50 hits)<br>");

			Results = new  DataSet();
			DataTable myDataTable;
			DataRow myDataRow;
			myDataTable = new DataTable("forum");
			myDataTable.Columns.Add("id");
			myDataTable.Columns.Add("strSubject");
			myDataTable.Columns.Add("strMessage");
			myDataTable.Columns.Add("protected");
			myDataTable.Columns.Add("strDate");
			myDataTable.Columns.Add("viewed");
			myDataTable.Columns.Add("strName");
			myDataTable.Columns.Add("plan9id");
			myDataTable.Columns.Add("parentId");
			myDataTable.Columns.Add("edit_link");
			myDataTable.Columns.Add("delete_link");
			myDataTable.Columns.Add("strEditDate");
			myDataTable.Columns.Add("pid");
			myDataTable.Columns.Add("pidx");

			try
			{
				// The empty literal aliased as strEditDate keeps column 11 at the same position as
				// in load_data.
				sql  = "SELECT TOP 50 strSubject,strMessage,protected,"
					+"strDate,viewed,strName,plan9id,id,parentId,poll_id,hasChild,'' As strEditDate "
					+"FROM forum WHERE "
					+ CommonFunctions.GetSQLwhereFROMsearchWords( q )
					+" AND strName LIKE ? AND " + Common.GetLevel() + " ORDER BY id DESC";

				OleDbConnection objConn = new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);
				pidxx = "";//parent id is not used when searching
				OleDbCommand cmd = new OleDbCommand(sql, objConn);
				// The name is matched through a parameter with wildcards on both sides, so an
				// empty name gives "%%" and filters nothing beyond non-null names.
				cmd.Parameters.Add("@strName", OleDbType.VarWChar).Value = "%" + nq + "%";
				objConn.Open();
				SearchReader = cmd.ExecuteReader();


				while (SearchReader.Read())
				{
					idx++;
					prot = SearchReader.GetString(2);

					// Reset for each row so that one post's lock icon does not carry over to the
					// next hit.
					lockimage = "";
					if  (prot == "half")
					{
							lockimage = "<img src='images/unlock.gif' width=9 height=11>&nbsp;";
					}
					if  (prot == "yes")
					{
							lockimage = "<img src='images/lock.gif' width=9 height=11>&nbsp;";
					}

					myDataRow = myDataTable.NewRow();
					myDataRow["strSubject"] = lockimage + SearchReader.GetString(0);//normal

					myDataRow["strMessage"] = highLightSearchQuery( Extras.replaceTags(Extras.replaceSmileys_new(SearchReader.GetString(1))), q );
					myDataRow["protected"] = SearchReader.GetString(2);
					myDataRow["strDate"] = DateTime.Parse(SearchReader.GetValue(3).ToString()).ToString("yyyy dddd dd MMM HH:mm");
					myDataRow["viewed"] = SearchReader.GetValue( 4 ).ToString();
					myDataRow["strName"] = highLightSearchQuery(SearchReader.GetString(5), nq);

					myDataRow["plan9id"] = SearchReader.GetValue(6).ToString();
					myDataRow["id"] = SearchReader.GetValue(7).ToString();

					myDataRow["parentId"] = SearchReader.GetValue(8).ToString();
					myDataRow["edit_link"] = "";
					myDataRow["delete_link"] = "";
					myDataRow["strEditDate"] = "";
					// Search hits have no single thread root, so pid and pidx are given fixed
					// placeholders.
					myDataRow["pid"] = "?";
					myDataRow["pidx"] = "";
					
					if (Common.Get_plan9id() == SearchReader.GetValue(6).ToString())
					{
						//Owner edit/delete links					
						myDataRow["edit_link"] = "&nbsp;&nbsp;|&nbsp;&nbsp;<a class=options href=newMessage.aspx?action=edit&Id=" + SearchReader.GetValue(7).ToString()+ "&parentId=" + SearchReader.GetValue(8).ToString() + "><b>Editera</b> <img src=images/edit.gif border=0 WIDTH=16 HEIGHT=11></a>";
						if (!SearchReader.IsDBNull(10) && SearchReader.GetValue(10).ToString() !="1")
						{
							myDataRow["delete_link"] = "&nbsp;&nbsp;|&nbsp;&nbsp;<a class=options href=newMessage.aspx?action=del&Id=" + SearchReader.GetValue(7).ToString()+ "><b>Radera</b></a>";
						}
					}

					if (!SearchReader.IsDBNull(11) && SearchReader.GetValue(11).ToString().Length >1)
					{
						//Edited message, set strEditDate and store timestamp in timestamps
						try
						{
							myDataRow["strEditDate"] = "<br><br><span style='font-size:90%;font-weight:normal'><i>* Post was edited: " +DateTime.Parse(SearchReader.GetValue(11).ToString()).ToString("yyyy-MM-dd HH:mm:ss");
							EditedStamp = SearchReader.GetString(11).Substring(SearchReader.GetString(11).Length -4 ,4);
						}
						catch(Exception e)
						{
							Response.Write("<br><br>! strEditDate: " + e.Message + e.StackTrace);
						}
					}

					//add
					myDataTable.Rows.Add(myDataRow);
					// The middle field is empty because search keeps no post count, e.g. "57__,".
					timestamps = SearchReader.GetValue(7).ToString()+ "_" + "" + "_" + EditedStamp + "," + timestamps;
				}
				objConn.Close();

			}
			catch (Exception e)
			{
				// On any error the message is written HTML-encoded, and the table built so far is
				// still bound below.
				Response.Write(Server.HtmlEncode("error in: " + sql +  e.Message + e.StackTrace));
			}


			Results.Tables.Add(myDataTable);		
			Results.AcceptChanges();
			Repeater1.DataSource = Results;
			
			// idx counts the rows read, so it is 0 when nothing matched or when the query failed.
			if(idx == 0)
			{
				Response.Write("<p>No hits.");
			}

			Response.Write("hits: " + idx);




			Common.forum_user_update_visited(timestamps,  Common.Get_plan9id());

		}

		/// <summary>
		/// Wraps matches of q in t with a highlight tag, matching case-insensitively. Only the
		/// first occurrence of each word is marked.
		/// </summary>
		protected string highLightSearchQuery(string t, string q)
		{ 
			string s = "";
			string highLight = "<b style='color:"+ CommonFunctions.SearchHighLightColor +"'><u>"; 
			int pos = 0;

			string[] searchwordsArr = q.Split(" ".ToCharArray());

			// IndexOf < 1 means q has no space, or only a leading one, so it is treated as a
			// single word. "Hello World" with q "world" gets the highlight inserted at 6 and the
			// closing tags after 6 + 5 + highLight.Length.
			if(t != null && q != null && q.IndexOf(" ") < 1 ) //if there are no " " after charindex so just 1 word
			{
				pos = t.ToLower().IndexOf(q.ToLower());
				if (pos < 0) return t;
				s = t.Insert(pos , highLight);
				s = s.Insert(pos + q.Length + highLight.Length, "</b></u>");
			} 
			else
			{ 
				s =t;
				for(int i=0; i< searchwordsArr.Length; i++)
				{
					pos = s.ToLower().IndexOf(searchwordsArr[i].ToLower());
					if (pos < 0) continue;
					// Control-character markers stand in for the tags while the loop runs, so
					// later words cannot match text inside inserted HTML. For "red and blue" with
					// q "red blue", red is marked at 0 and 2, then blue at 10 and 15, and the
					// markers are swapped for tags at the end.
					s = s.Insert(pos , "\u0001");
					s = s.Insert(pos + searchwordsArr[i].Length + 1, "\u0002");
				}
				s = s.Replace("\u0001", highLight).Replace("\u0002", "</b></u>");
			}
			
			return s;
		}		
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.PollOptions.SelectedIndexChanged += new System.EventHandler(this.voteActivity);
			this.action.SelectedIndexChanged += new System.EventHandler(this.action_change);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Page_Load has already rerun load_data before this event fires, so parentId.Text holds
		/// the thread root (the parent for a reply). The result goes to msg, and the thread frame
		/// is reloaded.
		/// </summary>
		private void action_change(object sender, System.EventArgs e)
		{
			// change action, if any
			if (parentId.Text != null) {
				msg.Text = Common.message_action_execute(action.SelectedItem.Value, parentId.Text);
				set_refresh();
			}
		}

		private void voteActivity(object sender, System.EventArgs e)
		{
			// user is voting in poll 

			// get id from key_value pair in item
			Context.Trace.Write("selectedItemValue: " + PollOptions.SelectedItem.Value);
			// Splits "pollId_index" into at most two parts. Index 0 to 9 maps to column intHits_1
			// to intHits_10, so "7_2" adds to intHits_3 of poll 7.
			string[] key_value = PollOptions.SelectedItem.Value.Split("_".ToCharArray(), 2);
			string key = key_value[0];
			int value = int.Parse(key_value[1]);
			int intHits = value+1;
			string col = intHits.ToString();

			// Appending "" turns a null name into "". A vote is stored only for names longer than
			// one character.
			string voter_name = Common.Get_strName() + "";

			// if the voter has a name
			if  (voter_name.Length > 1)
			{
				// update poll 
				sql  = "UPDATE poll SET intHits_" + col
					+" = intHits_" + col + " + 1, "
					+"strVoters = strVoters + ? WHERE id = ?";

				Context.Trace.Write("sql: " + sql);

				cmd  = new OleDbCommand(sql, objConn);
				// The voter's name is appended with a leading space to strVoters.
				cmd.Parameters.Add("@strVoters", OleDbType.VarWChar).Value = " " + voter_name;
				cmd.Parameters.Add("@id", OleDbType.Integer).Value = int.Parse(key);
				objConn.Open();
				cmd.ExecuteNonQuery();
				objConn.Close();			

				PollOptions.Visible = false;
				PollOptions.Enabled = false;
				poll.Text = "";
			}


			string msg="Tack för din röst!";
			msg = Server.UrlEncode(msg);
			// The redirect happens whether or not a vote was stored, and carries the current id
			// and the URL-encoded message.
			Response.Redirect("redirector.aspx?id=" + Request.QueryString["id"] + "&sec=1&page=message&msg=" + msg);
			
		}
	}
}
