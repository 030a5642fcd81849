/*
 * Handles sign-up. On a valid submit, btnSubmit_Click rejects a taken name, a short password, an
 * unaccepted agreement or disallowed characters. It then inserts the forum_user row with an MD5
 * hash of the password, reads back the new id, sets the strHash and plan9id cookies and redirects
 * to default.aspx. Page_Load refreshes reg_datum on every request, including the postback that
 * runs the click handler.
 */
using System;
using System.Data;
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
	/// Summary description for register.
	/// </summary>
	public class register : System.Web.UI.Page
	{
		protected foruminaspnet.CommonFunctions CommonFunctions = new foruminaspnet.CommonFunctions();
		protected System.Web.UI.WebControls.TextBox strName;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.TextBox password;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
		protected System.Web.UI.WebControls.TextBox password2;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
		protected System.Web.UI.WebControls.CompareValidator CompareValidator1;
		protected System.Web.UI.WebControls.CheckBox strEmail_hide;
		protected System.Web.UI.WebControls.TextBox strEmail;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator5;
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
		protected System.Web.UI.WebControls.TextBox hemsida;
		protected System.Web.UI.WebControls.TextBox strRealName;
		protected System.Web.UI.WebControls.TextBox adress;
		protected System.Web.UI.WebControls.TextBox strCity;
		protected System.Web.UI.WebControls.TextBox strCountry;
		protected System.Web.UI.WebControls.TextBox telno;
		protected System.Web.UI.WebControls.TextBox reg_datum;
		protected System.Web.UI.WebControls.Button btnSubmit;
		protected System.Web.UI.HtmlControls.HtmlInputCheckBox villkor;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Load runs before the click event, so the stored registration time is the moment of
			// submit, to the minute.
			reg_datum.Text = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm");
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
			this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void btnSubmit_Click(object sender, System.EventArgs e)
		{
		string emailHide = "";
		string id = "";

		if(this.Page.IsValid)
		{
			// Each failed check writes its text and calls Response.End, which ends the request so
			// none of the later steps run.
			if(CommonFunctions.Get_plan9id_from_strName(strName.Text) != 0)
			{
				Response.Write("Name busy! (" + strName.Text + ")");
				Response.End();
			}
			// Six characters is the minimum: 'abcde' is refused and 'abcdef' passes.
			if(password.Text.Length < 6)
			{
				Response.Write("Password must be 6 characters at least");
				Response.End();
			}
			if (!villkor.Checked)
			{
				Response.Write("Agreement must be approved");
				Response.End();
			}
			if(!CommonFunctions.Is_valid_characters(strName.Text))
			{
				Response.Write("Not valid chars in <b>" + strName.Text + "</b>");
				Response.End();
			}

			if(strEmail_hide.Checked)
			{
				emailHide = "1";
			}
			else
			{
				emailHide = "";
			}

			// The password is kept only as this MD5 hash in hex text, and the same hash goes into
			// the strHash cookie and the id lookup.
			string strHash = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(password.Text,"MD5");

			OleDbConnection objConn = new OleDbConnection(System.Configuration.ConfigurationSettings.AppSettings["strConn"]);

			string sql;
			// The nine ? values bind by position to the nine listed columns; member_level and
			// strLevel are fixed at '1' and viewed at 0.
			sql = "INSERT INTO forum_user (strHash,strName,strRealName,strCountry,strCity,strEmail,strEmail_hide,hemsida,reg_datum,member_level,strLevel,viewed) VALUES(?,?,?,?,?,?,?,?,?,'1','1',0)";
			
			OleDbCommand objCommand = new OleDbCommand(sql,objConn);
			objCommand.Parameters.AddWithValue("@strHash", strHash);
			objCommand.Parameters.AddWithValue("@strName", CommonFunctions.fixa_insert(strName.Text));
			objCommand.Parameters.AddWithValue("@strRealName", CommonFunctions.fixa_insert(strRealName.Text));
			objCommand.Parameters.AddWithValue("@strCountry", CommonFunctions.fixa_insert(strCountry.Text));
			objCommand.Parameters.AddWithValue("@strCity", CommonFunctions.fixa_insert(strCity.Text));
			objCommand.Parameters.AddWithValue("@strEmail", strEmail.Text);
			objCommand.Parameters.AddWithValue("@strEmail_hide", emailHide);
			objCommand.Parameters.AddWithValue("@hemsida", CommonFunctions.fixa_insert(hemsida.Text));
			objCommand.Parameters.AddWithValue("@reg_datum", reg_datum.Text);
			objConn.Open();
			objCommand.ExecuteNonQuery();
			objConn.Close();

			CommonFunctions.insertFooterMessage("New member registered: <b>" + CommonFunctions.fixa_insert(strName.Text) + "</b>");

			// The insert does not return the new id, so it is found by matching both the hash and
			// the name.
			sql = "SELECT id FROM forum_user WHERE strHash = ? AND strName = ?";

			objCommand = new OleDbCommand(sql,objConn);
			objCommand.Parameters.AddWithValue("@strHash", strHash);
			objCommand.Parameters.AddWithValue("@strName", strName.Text);
			objConn.Open();
			OleDbDataReader objReader = objCommand.ExecuteReader();

			if(objReader.Read())
			{
				id = objReader.GetValue(0).ToString();
			}
			objReader.Close();
			objConn.Close();

			// If no id is found, no cookies are set and no redirect happens, so the form is shown
			// again.
			if(id != "") 
			{
				System.Web.HttpCookie hash = new System.Web.HttpCookie("strHash"); 
				System.Web.HttpCookie plan9id = new System.Web.HttpCookie("plan9id"); 
				hash.Value = strHash;
				hash.HttpOnly = true;
				// Both cookies last 720 days; only the hash cookie is HttpOnly, which keeps it out
				// of client script.
				hash.Expires = System.DateTime.Now.AddDays(720);	
				plan9id.Value = id;
				plan9id.Expires = System.DateTime.Now.AddDays(720);

				this.Response.Cookies.Add(hash);
				this.Response.Cookies.Add(plan9id);

				Response.Redirect("default.aspx");
			} 
		}

		}
	}
}
