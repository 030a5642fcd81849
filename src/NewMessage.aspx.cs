/*
 * Serves the post editor: one form that starts a new thread (optionally with a poll), replies to
 * or quotes a post, edits a post the user may update, or deletes the user's own post, chosen by
 * the action, Id and parentId query values. Page_Load needs a non-empty plan9id. On first load,
 * load_data copies the query values into the hidden action, Id and parentId boxes and prepares the
 * form, and load_strDate fills the poll end-date list. On postback Button1_Click reads those boxes
 * rather than the query string, so the mode chosen on first load carries through the submit.
 */
using System;
using System.Drawing;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

namespace foruminaspnet
{
	/// <summary>
	/// Summary description for NewMessage.
	/// </summary>
	public class NewMessage : System.Web.UI.Page
	{
		private string sql;
		protected System.Web.UI.WebControls.Label msg;
		protected System.Web.UI.WebControls.DropDownList ddl;
		protected System.Web.UI.WebControls.TextBox parentId;
		protected System.Web.UI.WebControls.TextBox action;
		protected System.Web.UI.WebControls.TextBox Id;
		protected CommonFunctions Functions = new CommonFunctions();
		private System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection(System.Configuration.ConfigurationSettings.AppSettings["strConn"]);
		protected System.Web.UI.WebControls.RequiredFieldValidator val_subj;
		protected System.Web.UI.WebControls.TextBox strSubject;
		protected System.Web.UI.WebControls.TextBox strMessage;
		protected System.Web.UI.WebControls.PlaceHolder Placeholder1;
		protected System.Web.UI.WebControls.PlaceHolder Placeholder2;
		protected System.Web.UI.WebControls.PlaceHolder Placeholder3;
		protected System.Web.UI.WebControls.PlaceHolder Placeholder4;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.RadioButton half;
		protected System.Web.UI.WebControls.RadioButton no;
		protected System.Web.UI.WebControls.RadioButton yes;
		protected System.Web.UI.WebControls.RadioButton TypeOneBox;
		protected System.Web.UI.WebControls.RadioButton TypeZeroBox;
		protected System.Web.UI.WebControls.Literal ScriptLiteral;
		protected System.Web.UI.WebControls.PlaceHolder Placeholder5;
		protected System.Web.UI.WebControls.RadioButton poll_yes;
		protected System.Web.UI.WebControls.RadioButton poll_no;
		protected System.Web.UI.WebControls.PlaceHolder Placeholder6;
		protected System.Web.UI.WebControls.Label rubrik;
		protected System.Web.UI.WebControls.TextBox txtQuestion;
		protected System.Web.UI.WebControls.TextBox txtAnswer_1;
		protected System.Web.UI.WebControls.TextBox txtAnswer_2;
		protected System.Web.UI.WebControls.TextBox txtAnswer_3;
		protected System.Web.UI.WebControls.TextBox txtAnswer_4;
		protected System.Web.UI.WebControls.TextBox txtAnswer_5;
		protected System.Web.UI.WebControls.TextBox txtAnswer_6;
		protected System.Web.UI.WebControls.TextBox txtAnswer_7;
		protected System.Web.UI.WebControls.TextBox txtAnswer_8;
		protected System.Web.UI.WebControls.TextBox txtAnswer_9;
		protected System.Web.UI.WebControls.TextBox txtAnswer_10;
		protected System.Web.UI.WebControls.TextBox url_img;
		protected System.Web.UI.WebControls.DropDownList strDate;
		protected System.Web.UI.WebControls.Button Button3;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Focus goes to the subject box for a fresh post and to the message box when any
			// action is given; for reply and quote, load_data fills the subject.
			if(Request.QueryString["action"] == null)
			{
				this.SetFocus(strSubject.UniqueID);
			}
			else
			{
				this.SetFocus(strMessage.UniqueID);
			}


			// Response.Redirect ends the request here, so nothing below runs while plan9id is
			// empty.
			if(Functions.Get_plan9id() == "")
			{
				Response.Redirect("login.aspx");
			}

			// Only the first request fills the form; on postback the control values, including the
			// hidden mode boxes, come back from the posted form and must not be reset.
			if(!IsPostBack)
			{
				load_data();
				load_strDate();
				DataBind();
			}
		}

		/// <summary>
		/// Each item's value is today's date plus a number of days, as yyyy-MM-dd, and its text is
		/// the label shown. 'Just today' carries tomorrow's date and '1 week' carries today plus 7.
		/// Button1_Click passes the chosen value as the poll end date.
		/// </summary>
		protected void load_strDate()
		{
			System.Web.UI.WebControls.ListItem item = new System.Web.UI.WebControls.ListItem();
			item.Value = System.DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
			item.Text = "Just today";
			this.strDate.Items.Add(item);

			item = new System.Web.UI.WebControls.ListItem();
			item.Value = System.DateTime.Now.AddDays(2).ToString("yyyy-MM-dd");
			item.Text = "Today and tomorrow";
			this.strDate.Items.Add(item);

			item = new System.Web.UI.WebControls.ListItem();
			item.Value = System.DateTime.Now.AddDays(3).ToString("yyyy-MM-dd");
			item.Text = "3 days";
			this.strDate.Items.Add(item);

			item = new System.Web.UI.WebControls.ListItem();
			item.Value = System.DateTime.Now.AddDays(5).ToString("yyyy-MM-dd");
			item.Text = "5 days";
			this.strDate.Items.Add(item);

			item = new System.Web.UI.WebControls.ListItem();
			item.Value = System.DateTime.Now.AddDays(7).ToString("yyyy-MM-dd");
			item.Text = "1 week";
			this.strDate.Items.Add(item);

			item = new System.Web.UI.WebControls.ListItem();
			item.Value = System.DateTime.Now.AddDays(14).ToString("yyyy-MM-dd");
			item.Text = "2 weeks";
			this.strDate.Items.Add(item);
		}

		protected void load_data()
		{
			if(Functions.Get_plan9id() != "")
			{
				Functions.VisitorCheck(Functions.Get_plan9id());
			}

			if(Request.QueryString["action"] != null)
			{
				action.Text = Request.QueryString["action"].ToString();
			}
			else
			{
				action.Text = "";
			}

			// Both boxes start empty, so the length tests below mean the value was not given in
			// the query.
			parentId.Text = "";
			Id.Text = "";

			if(Request.QueryString["Id"] != null)
			{
				Id.Text = Request.QueryString["Id"].ToString();
			}
			else
			{
				// Placeholder5 is shown only when no Id is given, that is, for a new post.
				Placeholder5.Visible = true;
			}

			if(Request.QueryString["parentId"] != null)
			{
				parentId.Text = Request.QueryString["parentId"].ToString();
				// A parentId of 0 is replaced by Id: parentId=0 with Id=42 gives parentId 42, the
				// parent id later passed to message_add_reply.
				if (parentId.Text == "0")
				{
					parentId.Text = Id.Text;
				}
			}

			// Extra panels go to privileged users or admins, never for reply or quote, and only
			// for a new post or one whose stored parentId is "0". Admins also get Placeholder1 and
			// Placeholder4, and a new post defaults to protection yes. The stored parentId is
			// looked up before the empty-Id test, so that lookup also runs with an empty Id.
			if(Functions.IsPlan9Priviliged() || Functions.IsPlan9Admin())
			{

				if(action.Text != "reply" && action.Text != "quot")
				{
					if (Functions.message_get_value_from_forum(Id.Text, "parentId") == "0" || Id.Text.Length < 1)
					{

						Placeholder3.Visible = true;
						Placeholder2.Visible = true;
						if(Functions.IsPlan9Admin())
						{

							Placeholder1.Visible = true;
							Placeholder4.Visible = true;
							if(Id.Text.Length < 1)
							{
								no.Checked = false;
								half.Checked = false;
								yes.Checked = true;
							}
						}
					}
				}
			}

			// Deletion runs on first load only, and only when the current plan9id equals the
			// post's stored plan9id; otherwise the page goes on and shows the form.
			if(Id.Text.Length > 0 && action.Text == "del")
			{
				if (Functions.Get_plan9id() == Functions.message_get_value_from_forum(Id.Text, "plan9id"))
				{
					Functions.message_delete_forum_post(Id.Text);

					Response.Redirect("Misc.aspx?action=refresh");
				}
			}

			// Edit mode pre-fills subject, message, protection and type from the stored post,
			// reading each field with its own lookup. A protected value other than half, no or yes
			// leaves the radio buttons as the markup set them.
			if(Id.Text.Length > 0 && action.Text == "edit" && Functions.message_IsValidForCurrentUserToUpdate(Id.Text))
			{
				this.Button1.Text = "Update post";
				rubrik.Text = "Update post";

				strMessage.Text = Functions.fixa_insert_reverse(Functions.message_get_value_from_forum(Id.Text, "strMessage"));
				strSubject.Text = Functions.message_get_value_from_forum(Id.Text, "strSubject");

				if (Functions.message_get_value_from_forum(Id.Text, "protected") == "half")
				{
					half.Checked = true;
				}

				if (Functions.message_get_value_from_forum(Id.Text, "protected") == "no")
				{
					no.Checked = true;
				}

				if (Functions.message_get_value_from_forum(Id.Text, "protected") == "yes")
				{
					yes.Checked = true;
				}

				if (Functions.message_get_value_from_forum(Id.Text, "type") == "1")
				{
					TypeOneBox.Checked = true;
				}
			}

			// Reply and quote read the parent post with Int32.Parse(Id.Text), so Id must be a
			// whole number here or the parse throws.
			if(action.Text == "quot" || action.Text == "reply")
			{
				this.Button1.Text = "Answer post";
				rubrik.Text = "Answer post";


				if(action.Text == "quot")
				{
					// The quoted text is wrapped in [i] ... [/i] after the author name and '
					// wrote:', and any text already in the box is kept after it.
					strMessage.Text = "[i]" + Functions.ReturnStringFromTable("forum","strName","id",System.Int32.Parse(Id.Text)) + " wrote:\n\n" + Functions.fixa_insert_reverse(Functions.ReturnStringFromTable("forum","strMessage","id",System.Int32.Parse(Id.Text))) + "\n[/i] \n\n" + strMessage.Text;
				}

				strSubject.Text = Functions.ReturnStringFromTable("forum","strSubject","id",System.Int32.Parse(Id.Text));
				// 'Re: ' is added only when 'Re:' appears nowhere in the subject: 'Hello' becomes
				// 'Re: Hello', while 'Re: Hello' stays as it is.
				if(strSubject.Text.IndexOf("Re:") < 0)
				{
					strSubject.Text = "Re: " + strSubject.Text;
				}
			}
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
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.poll_yes.CheckedChanged += new System.EventHandler(this.poll_yes_CheckedChanged);
			this.poll_no.CheckedChanged += new System.EventHandler(this.poll_no_CheckedChanged);
			this.Button3.Click += new System.EventHandler(this.Button3_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Picks the save path from the hidden Id and action boxes filled on first load. No Id adds
		/// a new post; an Id with reply or quot adds a reply; an Id with edit updates the post if
		/// message_IsValidForCurrentUserToUpdate allows it. msgId holds the saved post's id and
		/// drives the final redirect.
		/// </summary>
		private void Button1_Click(object sender, System.EventArgs e)
		{
			if(Functions.Get_plan9id() != "")
			{
				Functions.VisitorCheck(Functions.Get_plan9id());
			}

			string msgId = "";

			//Add message
			if(Id.Text.Length < 1)
			{
				string protect = "no";
				string type = "0";
				// When more than one protection radio is checked, the last test wins: no here, yes
				// in the edit branch below. With none checked, protection stays no.
				if(half.Checked)
				{
					protect = "half";
				}
				if(yes.Checked)
				{
					protect = "yes";
				}
				if(no.Checked)
				{
					protect = "no";
				}
				if(TypeOneBox.Checked)
				{
					type = "1";
				}

				msgId = Functions.message_add_new(Functions.fixa_insert(strMessage.Text),Functions.fixa_insert(strSubject.Text),protect,type);

				// A poll is stored only when poll_yes is checked, the first answer is non-empty
				// and the question has at least two characters. The id returned by
				// message_add_new_poll is parsed as an integer and saved in the new post's
				// poll_id.
				if(poll_yes.Checked && txtAnswer_1.Text.Length > 0 && txtQuestion.Text.Length > 1)
				{
					string poll_id = Functions.message_add_new_poll(msgId,txtQuestion.Text,strDate.SelectedItem.Value,txtAnswer_1.Text,txtAnswer_2.Text,txtAnswer_3.Text,txtAnswer_4.Text,txtAnswer_5.Text,txtAnswer_6.Text,txtAnswer_7.Text,txtAnswer_8.Text,txtAnswer_9.Text,txtAnswer_10.Text);
					Functions.updateForumWithIntValue(msgId,"poll_id",System.Int32.Parse(poll_id));
				}
			}

			//Add reply to message
			if(Id.Text.Length > 0)
			{
				if(action.Text == "reply" || action.Text == "quot")
				{
					msgId = Functions.message_add_reply(parentId.Text,Id.Text,Functions.fixa_insert(strMessage.Text),Functions.fixa_insert(strSubject.Text));
				}
			}

			// The edit path reaches this test with msgId still empty, so this text is set and then
			// replaced by the update text below.
			if(msgId == "")
			{
				msg.Text = "Fel, inlägget kunde inte sparas, kontrollera fält.";
			}

			//Update message
			if(Id.Text.Length > 0 && action.Text == "edit" && Functions.message_IsValidForCurrentUserToUpdate(Id.Text))
			{
				string protect = "no";
				string type = "0";
				if(half.Checked)
				{
					protect = "half";
				}
				if(no.Checked)
				{
					protect = "no";
				}
				if(yes.Checked)
				{
					protect = "yes";
				}
				if(TypeOneBox.Checked)
				{
					type = "1";
				}

				Functions.message_update(Id.Text, Functions.fixa_insert(strMessage.Text),Functions.fixa_insert(strSubject.Text),protect,type);
				msg.Text = "Inlägget uppdaterat.";
				msgId = Id.Text;
			}

			// Redirect with endResponse true ends the request, so the text set in msg is seen only
			// when no post id was produced.
			if(msgId != "")
			{
				Response.Redirect("message.aspx?id=" + msgId + "&action=refresh",true);
			}
		}


		/// <summary>
		/// Showing Placeholder6 and enabling the question box here, and doing the reverse in
		/// poll_no_CheckedChanged, ties the poll inputs to the chosen radio across postbacks.
		/// </summary>
		private void poll_yes_CheckedChanged(object sender, System.EventArgs e)
		{
			if(poll_yes.Checked)
			{
				Placeholder6.Visible = true;
				txtQuestion.Enabled = true;
				txtQuestion.BackColor = System.Drawing.Color.White;
			}
		}

		private void poll_no_CheckedChanged(object sender, System.EventArgs e)
		{
			if(poll_no.Checked)
			{
				Placeholder6.Visible = false;
				txtQuestion.Enabled = false;
				txtQuestion.BackColor = System.Drawing.Color.DarkGray;
			}
		}

		private void Button3_Click(object sender, System.EventArgs e)
		{
			string src = ddl.SelectedItem.Value;
			// Wraps the URL in the selected tag pair by putting a slash after the value's first
			// character: a value such as [img] gives [img]url[/img]. The value must be non-empty
			// or Substring throws.
			strMessage.Text = strMessage.Text + src + url_img.Text + src.Substring(0,1) + "/" + src.Substring(1,src.Length-1);
			url_img.Text = "";
		}
		
		/// <summary>
		/// Registers the script under the key 'Focus', so one focus script goes out per page; ID is
		/// the control's UniqueID.
		/// </summary>
		public void SetFocus(string ID)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("\n<script language='javascript'>\n");
			sb.Append(" document.getElementById('" + ID + "').focus();\n");
			sb.Append("</script>\n");
			Page.RegisterStartupScript("Focus", sb.ToString());
		}
	}
}
