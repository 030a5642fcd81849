/*
 * Handles log-in and forgotten passwords. btnLogIn_Click hashes the entered password as MD5 hex
 * through FormsAuthentication. If a temporary password is also given, it first finds the user by
 * that plain value and name, stores the new hash and clears the temporary password. It then looks
 * the user up by hash and name; on success it sets strHash and plan9id cookies and redirects to
 * default.aspx. Button2_Click creates a random temporary password, stores it with the hash
 * cleared, and emails it. The user later enters that value in passord_temp alongside a new real
 * password.
 */
namespace foruminaspnet
{
using System;
	using System.ComponentModel;
	using System.Data;
	using System.Web;
	using System.Web.Security;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Configuration;

	/// <summary>
	/// Summary description for login.
	/// </summary>
	public class login : System.Web.UI.Page {

		protected System.Web.UI.WebControls.TextBox txtName;
		protected System.Web.UI.WebControls.TextBox passord;
		protected System.Web.UI.WebControls.TextBox passord_temp;
		protected System.Web.UI.WebControls.TextBox txtEmail;
		protected System.Web.UI.WebControls.Button btnLogIn;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.WebControls.Label lblMailat;
		/// <summary>
		/// When checked, both log-in cookies get a 185-day expiry; otherwise they are session
		/// cookies.
		/// </summary>
		protected System.Web.UI.WebControls.CheckBox logauto;
	
		private void Page_Load(object sender, System.EventArgs e) {
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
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
		private void InitializeComponent() {    
			this.btnLogIn.Click += new System.EventHandler(this.btnLogIn_Click);
			this.Button2.Click += new System.EventHandler(this.Button2_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void btnLogIn_Click(object sender, System.EventArgs e) {
			System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);
			System.Data.OleDb.OleDbCommand cmd;
			System.Data.OleDb.OleDbDataReader dr;

			string id = "";
			string strHash = "";
			string sql;
			bool login = false;

			if (Page.IsValid) {
				// The length check runs only when the validators pass; Response.End stops the
				// request there, so nothing below runs.
				if (passord.Text.Length<6) {
                    Response.Write("Password must be at least 6 characters.");
				    Response.End();
				}
			}
			
			// The same hex MD5 string is used for the database lookup, the migration update and
			// the strHash cookie.
			strHash = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(passord.Text, "MD5");

			
			// The temporary-password path runs only when more than three characters are entered.
			if (passord_temp.Text.Length>3) {
			    // User has passord in field passord_temp.
			    // Passwords stored in passord_temp is not hashed, allowing us to look up the user name
			    // Update it with the hash.

			    sql="SELECT id FROM forum_user WHERE strForumPass = ? AND strName = ?";
		        cmd = new System.Data.OleDb.OleDbCommand(sql,objConn);
		        cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("strForumPass", passord_temp.Text));
		        cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("strName", txtName.Text));
		        objConn.Open();
		        dr = cmd.ExecuteReader(); 
		        if (dr.Read()) {
		            id = dr.GetValue(0).ToString();
		        }
		        dr.Close();
		        objConn.Close();
		        
		        
		        // On a match the hash is stored and strForumPass emptied, so the temporary
		        // password works only once; an unknown pair ends the request.
		        if (id!="") {
		            // UPDATEN!!
		                sql = "UPDATE forum_user SET strHash = '"+strHash+"',strForumPass = '' WHERE id = "+id;
				        cmd = new System.Data.OleDb.OleDbCommand(sql,objConn);

		                objConn.Open();
		                cmd.ExecuteNonQuery();
		                objConn.Close();
		        }
		        else {
				    Response.Write("Not correct login.");
				    Response.End();
		        }
			} // temp-passord...


			// Slutjobba nu.
			id = "";
			// This lookup runs whether or not the temporary path ran, so a just-migrated user is
			// found by the hash written above.
			sql="SELECT id FROM forum_user WHERE strHash = ? AND strName = ?";
		    cmd = new System.Data.OleDb.OleDbCommand(sql,objConn);
		    cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("strHash", strHash));
		    cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("strName", txtName.Text));
		    objConn.Open();
		    dr = cmd.ExecuteReader(); 
		    // No matching row ends the request after closing the reader and connection.
		    if (dr.Read()) {
		        id = dr.GetValue(0).ToString();
		        login = true;
		    }
		    else {
				dr.Close();
				objConn.Close();
				Response.Write("Invalid login.");
				Response.End();
		    }
		    dr.Close();
		    objConn.Close();
		    if (id!="") {
				if (login) {
				    HttpCookie c_strHash = new HttpCookie("strHash");
				    HttpCookie c_plan9id = new HttpCookie("plan9id");
				    c_strHash.Value = strHash;
				    c_strHash.HttpOnly = true;
				    // Without Expires the browser drops the cookies when it closes.
				    if (logauto.Checked) {
				        c_strHash.Expires = DateTime.Now.AddDays(185);
				    }
				    
				    c_plan9id.Value = id;
				    if (logauto.Checked) {
				        c_plan9id.Expires = DateTime.Now.AddDays(185);
				    }
				    
				    Response.Cookies.Add(c_strHash);
				    Response.Cookies.Add(c_plan9id);
				    Response.Redirect("default.aspx");
				}
			}
		}

		private void Button2_Click(object sender, System.EventArgs e) {
			System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);
			// Appending "" turns a missing setting into an empty string, so the length test below
			// cannot hit null.
			string Smtp_Server = ConfigurationSettings.AppSettings["Smtp.Server"]+"";
			System.Data.OleDb.OleDbCommand cmd;
			System.Data.OleDb.OleDbDataReader dr;

			string id = "";
			
			
			// Check E-mail
			if (txtEmail.Text.Length<4) {
                Response.Write("E-mail address required.");
				Response.End();
			}

			// send temporary passord to forgeted adress.

			id = "";
			string nya_passord;
			
			// If several users share the address, only the first row read is used.
			string sql = "SELECT id,strEmail,strName FROM forum_user WHERE strEmail = ?";
		    cmd = new System.Data.OleDb.OleDbCommand(sql,objConn);
		    cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("strEmail", txtEmail.Text));
		    objConn.Open();
		    dr = cmd.ExecuteReader(); 
		    if (dr.Read()) {
		        id = dr.GetValue(0).ToString();
		    }
		    dr.Close();
		    objConn.Close();
			Trace.Write("send forgot pwd",sql);
		    if (id!="") {
				System.Web.Mail.MailMessage email = new System.Web.Mail.MailMessage();
				// Eight random bytes format as 16 hex digits with dashes between pairs; removing
				// the dashes and keeping the first 10 gives a 10-character uppercase hex password.
				byte[] randomBytes = new byte[8];
				new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(randomBytes);
				nya_passord = BitConverter.ToString(randomBytes).Replace("-", "").Substring(0,10);
		        
		        // Clearing strHash stops the old password from working; the temporary one is
		        // stored as plain text so btnLogIn_Click can match it directly.
		        sql = "UPDATE forum_user SET strHash = null,strForumPass = ? WHERE [id] = "+id;
				Trace.Write("Found ID: updating",sql);
		        cmd = new System.Data.OleDb.OleDbCommand(sql,objConn);
		        cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("strForumPass", nya_passord));
		        objConn.Open();
				
				Trace.Write("update",cmd.CommandText + " typ: "+cmd.CommandType);

		        cmd.ExecuteNonQuery();
		        objConn.Close();
		        
		        
				// SEND MAIL...!!!!!!
		        email.To = txtEmail.Text;
				email.From = "forum@mail.example";
				email.Cc = "";
				email.Bcc = "forum@mail.example";
				email.BodyFormat = System.Web.Mail.MailFormat.Text;
				email.Subject = "Message from";
				email.Body = "Your temporary password to log in: "+nya_passord+"\n\nDo not forget to enter your real password in its fields.";
				// The configured server is used only when it is longer than one character;
				// otherwise SmtpMail keeps its default.
				if (Smtp_Server.Length>1) {
					System.Web.Mail.SmtpMail.SmtpServer =  Smtp_Server;
				}
				System.Web.Mail.SmtpMail.Send(email);
				lblMailat.Text = "E-mail has been sent!";
				// Disabling the field and button keeps the form from being sent again on this
				// page.
				txtEmail.Enabled = false;
				Button2.Enabled = false;
				
				
				
			}
			else {
			    // The message is written to the response, but the page still goes on to render.
			    Response.Write("E-mail was not found in database.");
			}

		}
	}
}
