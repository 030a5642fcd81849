/*
 * Private-message form. On first load it lists every forum user with a non-empty name and
 * preselects the one whose id matches the "user" query value. The send button writes a msg row
 * with recipient id, text, a minute-precision time and the sender's id, then confirms by the
 * recipient's name. The list is filled only once, so on postback view state supplies the items and
 * selection the send handler reads.
 */
namespace foruminaspnet
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Globalization;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
	using System.Data.OleDb;
	using System.Configuration;
	
	public class chat_priv_msg : System.Web.UI.Page {
	    public string sql;
	    public string PendingText;
		protected CommonFunctions CF = new CommonFunctions();
		protected extraFunctions EF = new extraFunctions();
		private OleDbConnection objConn = new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);
		private CultureInfo ci  = new CultureInfo("sv-SE",false); 		
	    private OleDbCommand cmd; 
	    private OleDbDataReader dr; 
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.TextBox txtMessage;
	    protected System.Web.UI.WebControls.ListBox msgGetId;
	    protected System.Web.UI.WebControls.Label lblMsg;
		protected System.Web.UI.WebControls.Literal css_file;
		protected System.Web.UI.WebControls.Button btnSkicka;

		private void Page_Load(object sender, System.EventArgs e) {
            // Runs on every load, postbacks included.
            if (CF.Get_plan9id()!="") {
                CF.VisitorCheck(CF.Get_plan9id());
            }

			// Filling only on first load keeps the user's selection across the send postback.
			if (!IsPostBack) {
			    load_list();
			}
		}
		
		protected void load_list() {
		    string id_str = (Request.QueryString["user"]!=null) ? Request.QueryString["user"].ToString() : "";
		    
		    objConn = new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);		    
            sql="SELECT id,strName FROM forum_user WHERE LEN(strName)>0 ORDER BY strName";
		    cmd = new OleDbCommand(sql,objConn);
		    objConn.Open();
		    dr = cmd.ExecuteReader();
		    while (dr.Read()) {
            	ListItem li = new ListItem();
		        li.Value = dr.GetInt32(0).ToString();
		        li.Text = dr.GetString(1);
		        // Names longer than 25 characters are cut for display only; the item value keeps
		        // the full id.
		        if (li.Text.Length>25) {
					li.Text = li.Text.Substring(0,25);
				}
				// A plain string compare: "user=7" selects id 7, while "07" selects nothing.
				if (li.Value == id_str) {
				    li.Selected = true;
				}
				msgGetId.Items.Add(li);
			}
		    objConn.Close();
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
			this.btnSkicka.Click += new System.EventHandler(this.btnSkicka_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	
		private void btnSkicka_Click(object sender, System.EventArgs e) {
		    // The date is a literal between two markers, so the parameters must be added in the
		    // order msgGetId, msgText, msgSendId to match the ? positions.
		    sql = "INSERT INTO msg (msgGetId,msgText,msgDate,msgSendId) VALUES(?,?,'"+DateTime.Now.ToString("yyyy-MM-dd HH:mm")+"',?)";
		    objConn = new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);	    
		    cmd = new OleDbCommand(sql,objConn);
		    // Throws if no recipient is selected, because SelectedItem is then null.
		    cmd.Parameters.Add(new OleDbParameter("msgGetId", int.Parse(msgGetId.SelectedItem.Value)));
		    cmd.Parameters.Add(new OleDbParameter("msgText", CF.fixa_insert(txtMessage.Text)));
		    cmd.Parameters.Add(new OleDbParameter("msgSendId", CF.Get_plan9id()));
		    objConn.Open();
		    cmd.ExecuteNonQuery();
		    objConn.Close();
		    // The name is looked up again by id, so the confirmation shows it untruncated.
		    lblMsg.Text = "Message sent to: "+CF.Get_strName_from_plan9id(int.Parse(msgGetId.SelectedItem.Value));
		    txtMessage.Text = "";
		}
	}
}
