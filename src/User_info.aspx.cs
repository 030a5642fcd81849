/*
 * Shows one user's profile, chosen by the "user" query value, to signed-in visitors. Page_Load
 * sends anyone without a plan9 id to login.aspx and records the visit through VisitorCheck. On the
 * first load it binds Repeater1 to the row from GetItem and gives admins an edit button. GetItem
 * uses the user's strEmail_hide value to choose between the full row and a column list with a
 * masked email, and it sets foto when a picture is stored.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;


namespace foruminaspnet
{
    public class User_info : System.Web.UI.Page
    {


        protected CommonFunctions CF = new CommonFunctions();
        protected System.Web.UI.WebControls.Repeater Repeater1;

        OleDbConnection objConn = new OleDbConnection(System.Configuration.ConfigurationSettings.AppSettings["strConn"]);

        /// <summary>
        /// This page reads "user", while the edit button passes the same number on as
        /// user_edit.aspx's "id".
        /// </summary>
        private int user = System.Web.HttpContext.Current.Request.QueryString["user"] != null ? int.Parse(System.Web.HttpContext.Current.Request.QueryString["user"].ToString()) : 0;

        public string edit = "";
        public string foto = "";
        public string display_bf2 = "none";

        private void Page_Load(object sender, System.EventArgs e)
        {

            if (CF.Get_plan9id() == "") { Response.Redirect("login.aspx", true); }

            // The redirect above ends the request when the id is empty, so VisitorCheck always
            // gets a non-empty id.
            if (CF.Get_plan9id() != "") { CF.VisitorCheck(CF.Get_plan9id()); }

            if (!IsPostBack)
            {

                if (CF.IsPlan9Admin())
                {
                    // Set before DataBind so the bound markup can show the button.
                    edit = "<INPUT TYPE=BUTTON VALUE='Edit user' OnClick=\"location.href='user_edit.aspx?id=" + user.ToString() + "';\">";
                }
                Repeater1.DataSource = GetItem();
                DataBind();



            }
        }


        protected DataSet GetItem()
        {
            string showEmail = "";
            // Example: "0", "" or null selects the full row; any other value, such as "1", selects
            // the masked query.
            showEmail = CF.ReturnStringFromTable("forum_user", "strEmail_hide", "Id", user);
            string sql = "";
            if (showEmail == null || showEmail == "0" || showEmail == "")
            {
                sql = "SELECT TOP 1 * FROM forum_user WHERE Id = " + user.ToString();
            }
            else
            {
                // Names its columns, and returns fixed asterisks aliased as strEmail so that
                // markup bound to strEmail still finds a column; columns not listed here are
                // missing from this result.
                sql = "SELECT TOP 1 id,strName,strRealName,hemsida,foto_namn,'***************' as strEmail,strCity,strCountry,message_datum FROM forum_user WHERE Id = " + user.ToString();
            }
            OleDbDataAdapter adapter = new OleDbDataAdapter(sql, objConn);
            objConn.Open();
            DataSet ds = new DataSet();
            adapter.Fill(ds);
            objConn.Close();
            // Throws when no user has this id; a null picture column becomes "", which the length
            // check treats as no picture.
            string bild = ds.Tables[0].Rows[0]["foto_namn"].ToString();

            // display Picture
            if (bild != null && bild.Length > 3)
            {
                foto = "<img src=\"" + CommonFunctions.FilesRelativeUrl + bild + "\" border=1 style='border-color:#000' vspace=2><br>";
            }

            return ds;
        }




        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: Detta anrop krävs av ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Designerstöd - skriv inte över innehållet i den här metoden med kodredigeraren
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion



        // SET FOCUS 	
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
