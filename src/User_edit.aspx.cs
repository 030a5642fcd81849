/*
 * Lets an admin edit one forum user, chosen by the "id" query value: their name, email and stored
 * picture. Page_Load sends anyone who is not an admin to Misc.aspx. It then saves a posted name
 * and email if the form carries strName and id, and deletes the picture when action=deletePicture.
 * On the first load it binds Repeater1 to the row from GetItem. GetItem also fills the public
 * strings foto and delButton. DelPic redirects back to this page and ends the request, so nothing
 * is bound in the request that deletes.
 */
using System;
using System.IO;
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
    public class User_edit : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Repeater Repeater1;

        /// <summary>
        /// Shared by GetItem and DelPic, which open it just before each query and close it right
        /// after, so it is never left open between steps.
        /// </summary>
        OleDbConnection objConn = new OleDbConnection(System.Configuration.ConfigurationSettings.AppSettings["strConn"]);

        /// <summary>
        /// Set when the page object is built, from the query string; it is 0 when "id" is absent,
        /// and int.Parse throws for text that is not a whole number.
        /// </summary>
        private int user = System.Web.HttpContext.Current.Request.QueryString["id"] != null ? int.Parse(System.Web.HttpContext.Current.Request.QueryString["id"].ToString()) : 0;

        protected OleDbDataReader dr;
        protected OleDbCommand cmd;

        protected CommonFunctions CF = new CommonFunctions();


        public string editera = "";
        public string foto = "";
        /// <summary>
        /// Holds a CSS display value that starts as "none" and becomes "block" only when GetItem
        /// finds a picture.
        /// </summary>
        public string delButton = "none";

        private void Page_Load(object sender, System.EventArgs e)
        {
            //sida för att editera en medlem
            if (!CF.IsPlan9Admin()) { Response.Redirect("Misc.aspx", true); }
            // uppdatera tabell
            if (Request.Form["strName"] != null && Request.Form["id"] != null)
            {
                // Keyed by the posted id, not by the query-string user field, so the row updated
                // is whichever id the form sends.
                updateUser();
            }
            // radera bild
            if (Request.QueryString["action"] != null && Request.QueryString["action"].ToString() == "deletePicture")
            {
                DelPic();
            }

            // Binding only on the first request means a postback shows whatever the repeater kept
            // from before.
            if (!IsPostBack)
            {
                Repeater1.DataSource = GetItem();
                DataBind();
            }
        }



        // --------------------------------
        // Uppdatera användar uppgifterna
        // --------------------------------
        protected void updateUser()
        {
            // Page_Load checks only strName and id, so strEmail must also be posted or this
            // ToString call throws.
            string id = Request.Form["id"].ToString();
            string username = Request.Form["strName"].ToString();
            string email = Request.Form["strEmail"].ToString();
            // Each field is written with its own call, so if the second call fails the name is
            // already saved.
            CommonFunctions.update_Forum_user_WithStringValue(id, "strName", username);
            CommonFunctions.update_Forum_user_WithStringValue(id, "strEmail", email);
        }

        // Hämta användar infromation
        //******************************
        protected DataSet GetItem()
        {
            // user is an int, so only digits are added to the SQL text.
            string sql = "SELECT TOP 1 * FROM forum_user WHERE Id = " + user.ToString();
            OleDbDataAdapter adapter = new OleDbDataAdapter(sql, objConn);
            objConn.Open();
            DataSet ds = new DataSet();
            adapter.Fill(ds);
            objConn.Close();
            // Throws when no row has this id, for example id 0; a null foto_namn comes back as
            // DBNull, whose ToString gives "".
            string bild = ds.Tables[0].Rows[0]["foto_namn"].ToString();

            // display Picture
            if (bild != null && bild.Length > 3)
            {
                foto = "<img src=\"" + CommonFunctions.FilesRelativeUrl + bild + "\" border=1 style='border-color:#000' vspace=2><br>";
                delButton = "block";
            }

            return ds;
        }



        //Radera användarbilden
        // *********************
        protected void DelPic()
        {
            //Hämta användarens bild
            string sql = "SELECT foto_namn FROM forum_user WHERE id = " + user.ToString();
            string foto_namn = "";
            cmd = new OleDbCommand(sql, objConn);
            objConn.Open();
            dr = cmd.ExecuteReader();
            // foto_namn stays "" when no row matches or the column is null.
            if (dr.Read() && !dr.IsDBNull(0)) { foto_namn = dr.GetString(0); }
            objConn.Close();

            //Radera gammal bild
            FileInfo TargetFile = new FileInfo(ConfigurationSettings.AppSettings["Files.Path"] + foto_namn);
            // With an empty name the path is the Files.Path folder itself, and FileInfo.Exists is
            // false for a folder, so nothing is deleted.
            if (TargetFile.Exists) { TargetFile.Delete(); }

            // The column is cleared whether or not a file was found.
            sql = "UPDATE forum_user SET foto_namn = null WHERE id = " + user.ToString();
            cmd = new OleDbCommand(sql, objConn);
            objConn.Open();
            cmd.ExecuteNonQuery();
            objConn.Close();

            // Passing true ends the request; reloading the new URL, which has no action value,
            // does not repeat the delete.
            Response.Redirect("user_edit.aspx?id=" + user.ToString(), true);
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
            // RegisterStartupScript keeps only the first script under the key "Focus", so only the
            // first SetFocus call in a request takes effect.
            Page.RegisterStartupScript("Focus", sb.ToString());
        }

    }//exit class
}//exit namespace
