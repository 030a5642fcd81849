/*
 * Lists the smileys. On first load it reads code and filename from smilisar, ordered by code, into
 * a DataSet and attaches that to Repeater1. DataBind then renders the repeater. Postbacks skip
 * both steps, so the repeater is not rebound on them.
 */
namespace foruminaspnet
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Configuration;
	using System.Data.OleDb;

	public class inc_Smileys : System.Web.UI.Page {
		
 	    protected OleDbDataReader reader;
 	    protected OleDbDataAdapter SmileyAdapter;
 	    protected DataSet SmileyData;	
 		protected CommonFunctions CF = new CommonFunctions();
 	    protected OleDbConnection objConn = new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);
		protected System.Web.UI.WebControls.Literal css_file;
 	    protected System.Web.UI.WebControls.Label name;
		protected System.Web.UI.WebControls.Label cached;
 	    protected System.Web.UI.WebControls.Repeater Repeater1;
        protected OleDbCommand cmd; 
        protected string sql;

		private void Page_Load(object sender, System.EventArgs e) {

            if (!IsPostBack) {
   		    // The visitor check runs only on first load, for a logged-in user.
   		    if (CF.Get_plan9id()!="") {
               CF.VisitorCheck(CF.Get_plan9id());
            }
            
		    load_data();	
            
            DataBind();
            }
		}
		
		public void load_data() {
            sql = "SELECT code,filename FROM smilisar ORDER BY code";
            // Fill opens and closes the connection itself when it starts closed, which is why no
            // explicit Open or Close appears here.
            SmileyAdapter = new OleDbDataAdapter(sql,objConn);
            SmileyData = new DataSet();
            SmileyAdapter.Fill(SmileyData);
            // This only assigns the source; the rows appear when DataBind runs in Page_Load.
            Repeater1.DataSource = SmileyData;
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
