/*
 * Builds and downloads a database script that recreates one frame's portal setup: its banner, its
 * menu with a chosen subset of top-level items and their descendants, and the frame itself.
 * ProcessRequest loads the frame, then the banner and menu through its BannerID and MenuID, into
 * two fields. It concatenates script pieces in a fixed order, because later statements read
 * variables that earlier ones set. buildInitData declares variables and seeds ID counters from
 * table maxima; the banner, menu and item builders insert rows keyed off those counters;
 * buildFrame inserts the row pointing at both. A second section, without deletes, adds another
 * top-level subtree to the same menu, then the page service's page script.
 */
using VALRELIO.Portal.Biz.DTO;
using VALRELIO.Portal.Biz.WebUI.Manage.BannerManage;
using VALRELIO.Portal.Biz.WebUI.Manage.FrameManage;
using VALRELIO.Portal.Biz.WebUI.Manage.MenuManage;
using VALRELIO.Portal.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using System.Text.RegularExpressions;

namespace VALRELIO.Portal.Web.Test
{
    /// <summary>
    /// OutputPortal 的摘要说明
    /// </summary>
    public class OutputPortal : IHttpHandler
    {
        #region Attribute
        /// <summary>
        /// Filled by ProcessRequest only when the frame has a positive BannerID; otherwise it stays
        /// null and buildBanner emits nothing. IsReusable is false, so these fields live for one
        /// request only.
        /// </summary>
        private BannerInfoDTO bannerDTO;
        /// <summary>
        /// Root of the menu tree. Besides feeding buildMenu, it is where searchParentIndex always
        /// starts its search, so it must be set before any menu items are built.
        /// </summary>
        private MenuDTO menuDTO;
        #endregion

        #region IHttpHandler 成员
        public void ProcessRequest(HttpContext context)
        {
            #region 生成init 数据
            string id = context.Request.QueryString["ID"];
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            // long.Parse throws on a non-numeric ID; only a missing or empty one returns quietly
            // above.
            long frameID = long.Parse(id);
            FrameUIController frameCtr = new FrameUIController();
            BannerUIController bannerCtr = new BannerUIController();
            MenuUIController menuCtr = new MenuUIController();
            FrameInfoDTO frameDTO = frameCtr.Load(frameID);
            // A missing frame or a non-positive ID leaves both fields null, so the banner and menu
            // sections come out empty.
            if (frameDTO != null && frameDTO.ID > 0)
            {
                if (frameDTO.BannerID > 0)
                {
                    bannerDTO = bannerCtr.Load(frameDTO.BannerID);
                }
                if (frameDTO.MenuID > 0)
                {
                    menuDTO = menuCtr.Load(frameDTO.MenuID);
                }
            }
            List<string> installList = new List<string>();
            // First section: buildInitData(true) emits deletes of all four portal tables, so
            // running the download replaces existing frames, banners, menus and items rather than
            // adding to them.
            StringBuilder strBuilder = buildInitData(true);
            strBuilder.Append(buildBanner(bannerDTO).ToString());
            // Only top-level items whose Name is in installList are written, together with their
            // descendants; every other root and its whole subtree is skipped.
            installList.Add("协同工作");
            installList.Add("系统管理");
            strBuilder.Append(buildMenu(menuDTO, installList));
            // The frame goes last because its insert uses @Frame_BANNER and @Frame_MENU; it still
            // names @Frame_BANNER when no banner row was written.
            strBuilder.Append(buildFrame(frameDTO).ToString());
            #endregion

            strBuilder.Append(System.Environment.NewLine);
            strBuilder.Append(System.Environment.NewLine);
            // Separator line between the two script sections.
            strBuilder.Append("####################################################################################");
            strBuilder.Append(System.Environment.NewLine);
            strBuilder.Append(System.Environment.NewLine);
            // The second section re-declares the variables without deleting, and counters are read
            // back from the tables with no +1 applied. @Frame_MENU therefore holds the menu just
            // inserted, so the next items attach to it, and @MenuItem_BEGIN_ID starts after the
            // first section's items.
            strBuilder.Append(buildInitData(false));
            installList.Clear();
            installList.Add("项目管理");
            // Passing false skips the menu row itself and writes only the items under the root
            // named in installList.
            strBuilder.Append(buildMenu(menuDTO, installList, false));
            strBuilder.Append(System.Environment.NewLine);
            strBuilder.Append(System.Environment.NewLine);
            IPageService pageService = PortalServiceFactory.GetService<IPageService>();
            // The page service's script for the frame's pages follows the menu items and ends the
            // file.
            strBuilder.Append(pageService.MakePortalPageScript(frameDTO.ID, true));

            this.ResponseFile(context.Response, strBuilder.ToString(), frameDTO.Name + ".gsql");
        }
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region method
        /// <summary>
        /// 以附件的形式输出脚本文件
        /// </summary>
        /// <param name="response"></param>
        /// <param name="responseContent"></param>
        /// <param name="fileName"></param>
        private void ResponseFile(HttpResponse response, String responseContent, string fileName)
        {
            // The name is URL-encoded from its UTF-8 bytes so a non-ASCII frame name can travel in
            // the Content-Disposition header.
            fileName = HttpUtility.UrlEncode(Encoding.UTF8.GetBytes(fileName));
            char[] chars = responseContent.ToCharArray();

            // Clear drops anything already buffered so only the script is sent; End then stops the
            // rest of the pipeline from adding output.
            HttpContext.Current.Response.Clear();
            response.Buffer = true;
            response.Charset = "utf-8";

            response.AppendHeader("Content-Disposition", "attachment;filename=" + fileName);
            response.ContentEncoding = System.Text.Encoding.Default;

            response.Write(chars, 0, chars.Length);
            response.Flush();
            response.End();
        }

        /// <summary>
        /// 转义脚本字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string escapeSql(string value)
        {
            // Doubles single quotes so text survives inside a quoted script literal, e.g. O'Neil
            // becomes O''Neil. Null stays null, which the callers' string concatenation renders as
            // an empty literal ''.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 生成init脚本
        /// </summary>
        /// <param name="IsDeleteAll">是否删除系统已有数据</param>
        /// <returns></returns>
        private StringBuilder buildInitData(bool IsDeleteAll)
        {
            // Every variable the later builders assign is declared here, so this block must head
            // each section of the script.
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("DECLARE @Row_Count NUMBER(19,0)," + System.Environment.NewLine);
            strBuilder.Append("@Frame_ID NUMBER(19,0)," + System.Environment.NewLine);
            strBuilder.Append("@Frame_BANNER NUMBER(19,0)," + System.Environment.NewLine);
            strBuilder.Append("@Frame_MENU NUMBER(19,0) ," + System.Environment.NewLine);
            strBuilder.Append("@STR_MENU VARCHAR(16)," + System.Environment.NewLine);
            strBuilder.Append("@MenuItem_ID NUMBER(19,0)," + System.Environment.NewLine);
            strBuilder.Append("@MenuItem_BEGIN_ID NUMBER(19,0)," + System.Environment.NewLine);
            strBuilder.Append("@Frame_NAME VARCHAR(100)," + System.Environment.NewLine);
            strBuilder.Append("@Frame_ORDERNO NUMBER(10,0)," + System.Environment.NewLine);
            strBuilder.Append("@Frame_TYPE VARCHAR(50)," + System.Environment.NewLine);
            strBuilder.Append("@Frame_HIDEBANNER BOOLEAN ," + System.Environment.NewLine);
            strBuilder.Append("@Frame_RELEASED BOOLEAN ," + System.Environment.NewLine);
            strBuilder.Append("@Frame_CREATOR NUMBER(19,0)," + System.Environment.NewLine);
            strBuilder.Append("@Banner_NAME VARCHAR(100) ," + System.Environment.NewLine);
            strBuilder.Append("@Banner_TITLE VARCHAR(100) ," + System.Environment.NewLine);
            strBuilder.Append("@Banner_LOGOWIDTH NUMBER(10,0) ," + System.Environment.NewLine);
            strBuilder.Append("@Banner_LOGO_IMG_URL VARCHAR(1000) ," + System.Environment.NewLine);
            strBuilder.Append("@Banner_BG_IMG_URL VARCHAR(1000) ," + System.Environment.NewLine);
            strBuilder.Append("@Banner_LOGOHEIGHT NUMBER(10,0) ," + System.Environment.NewLine);
            strBuilder.Append("@Banner_RIGHT_BG_IMG_URL VARCHAR(1000) ," + System.Environment.NewLine);
            strBuilder.Append("@Banner_HEIGHT NUMBER(10,0) ," + System.Environment.NewLine);
            strBuilder.Append("@Banner_RIGHT_BG_WIDTH NUMBER(10,0) ," + System.Environment.NewLine);
            strBuilder.Append("@Banner_LOGO_TOP NUMBER(10,0) ," + System.Environment.NewLine);
            strBuilder.Append("@Banner_LOGO_LEFT NUMBER(10,0) ," + System.Environment.NewLine);
            strBuilder.Append("@Banner_LEFT_BG_IMG_URL VARCHAR(1000) ," + System.Environment.NewLine);
            strBuilder.Append("@Banner_CREATOR_ID NUMBER(19,0) ," + System.Environment.NewLine);
            strBuilder.Append("@Menu_NAME VARCHAR(100) ," + System.Environment.NewLine);
            strBuilder.Append("@Menu_CREATOR NUMBER(19,0) ," + System.Environment.NewLine);
            strBuilder.Append("@MenuItem_PID NUMBER(19,0) ," + System.Environment.NewLine);
            strBuilder.Append("@MenuItem_NAME VARCHAR(255) ," + System.Environment.NewLine);
            strBuilder.Append("@MenuItem_CODE VARCHAR(255) ," + System.Environment.NewLine);
            strBuilder.Append("@MenuItem_FULL_CODE VARCHAR(1024) ," + System.Environment.NewLine);
            strBuilder.Append("@MenuItem_IS_LEAF BOOLEAN ," + System.Environment.NewLine);
            strBuilder.Append("@MenuItem_ORDER_NO NUMBER(10,0) ," + System.Environment.NewLine);
            strBuilder.Append("@MenuItem_LEVEL NUMBER(10,0) ," + System.Environment.NewLine);
            strBuilder.Append("@MenuItem_IS_FASTMENU BOOLEAN ," + System.Environment.NewLine);
            strBuilder.Append("@MenuItem_ISCATEGORY BOOLEAN ," + System.Environment.NewLine);
            strBuilder.Append("@MenuItem_FASTMENU_ORDER NUMBER(10,0) ,"+System.Environment.NewLine);
            strBuilder.Append("@MenuItem_MODULE NUMBER(19,0) ,"+System.Environment.NewLine);
            strBuilder.Append("@MenuItem_MENU NUMBER(19,0);"+System.Environment.NewLine);
            // The deletes come before the max lookups, so on a reset every counter reads 0.
            if (IsDeleteAll)
            {
                strBuilder.Append("delete from T_PTL_Frame;"+System.Environment.NewLine);
                strBuilder.Append("delete from T_PTL_Banner;"+System.Environment.NewLine);
                strBuilder.Append("delete from T_PTL_Menu;"+System.Environment.NewLine);
                strBuilder.Append("delete from T_PTL_Menu_Item;"+System.Environment.NewLine);
            }
            // Each counter is set to its table's largest F_ID, or 0 when the table is empty; item
            // inserts later add one to @MenuItem_ID per row.
            strBuilder.Append("select @Row_Count=count(*) from T_PTL_FRAME;" + System.Environment.NewLine);
            strBuilder.Append("if (@Row_Count>0) then" + System.Environment.NewLine);
            strBuilder.Append("select @Frame_ID=isnull(max(F_ID),0) from T_PTL_FRAME;" + System.Environment.NewLine);
            strBuilder.Append("else" + System.Environment.NewLine);
            strBuilder.Append(" set @Frame_ID=0;" + System.Environment.NewLine);
            strBuilder.Append("end;" + System.Environment.NewLine);
            strBuilder.Append("select @Row_Count=count(*) from T_PTL_BANNER;" + System.Environment.NewLine);
            strBuilder.Append("if (@Row_Count>0) then" + System.Environment.NewLine);
            strBuilder.Append("select @Frame_BANNER=isnull(max(F_ID),0) from T_PTL_BANNER;" + System.Environment.NewLine);
            strBuilder.Append("else" + System.Environment.NewLine);
            strBuilder.Append(" set @Frame_BANNER=0;" + System.Environment.NewLine);
            strBuilder.Append("end;" + System.Environment.NewLine);
            strBuilder.Append("select @Row_Count=count(*) from T_PTL_MENU;" + System.Environment.NewLine);
            strBuilder.Append("if (@Row_Count>0) then" + System.Environment.NewLine);
            strBuilder.Append("select @Frame_MENU=isnull(max(F_ID),0) from T_PTL_MENU;" + System.Environment.NewLine);
            strBuilder.Append("else" + System.Environment.NewLine);
            strBuilder.Append(" set @Frame_MENU=0;" + System.Environment.NewLine);
            strBuilder.Append("end;" + System.Environment.NewLine);
            strBuilder.Append("select @Row_Count=count(*) from T_PTL_MENU_ITEM;" + System.Environment.NewLine);
            strBuilder.Append("if (@Row_Count>0) then" + System.Environment.NewLine);
            strBuilder.Append("select @MenuItem_ID=isnull(max(F_ID),0) from T_PTL_MENU_ITEM;" + System.Environment.NewLine);
            strBuilder.Append("else" + System.Environment.NewLine);
            strBuilder.Append(" set @MenuItem_ID=0;" + System.Environment.NewLine);
            strBuilder.Append("end;" + System.Environment.NewLine); 
            // On a reset, the frame, banner and menu each get the next free ID (after the deletes,
            // 0 + 1 = 1). Without it they keep the current maxima, i.e. refer to rows already
            // present.
            if (IsDeleteAll) {
                strBuilder.Append("SET @Frame_ID =@Frame_ID + 1;" + System.Environment.NewLine);
                strBuilder.Append("SET @Frame_BANNER =@Frame_BANNER + 1;" + System.Environment.NewLine);
                strBuilder.Append("SET @Frame_MENU =@Frame_MENU + 1;" + System.Environment.NewLine);
            }
            // @STR_MENU is the menu ID as text, which replaceCode splices into item codes; e.g.
            // with menu 1, code abc becomes abc$1.
            strBuilder.Append("SET @STR_MENU=to_char(@Frame_MENU);" + System.Environment.NewLine);
            // Item IDs in this section are @MenuItem_BEGIN_ID + 1, + 2, and so on in emission
            // order; buildMenuItem computes parent IDs as offsets from this base.
            strBuilder.Append("SET @MenuItem_BEGIN_ID=@MenuItem_ID;" + System.Environment.NewLine);

            return strBuilder;
        }

        /// <summary>
        /// 生成主页信息脚本
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private StringBuilder buildFrame(FrameInfoDTO dto)
        {
            StringBuilder strBuilder = new StringBuilder();
            // Text fields go through escapeSql and are quoted; numeric ones are inserted as their
            // .NET string form.
            strBuilder.Append("SET @Frame_NAME ='" + escapeSql(dto.Name) + "';" + System.Environment.NewLine);
            strBuilder.Append("SET @Frame_ORDERNO =" + dto.OrderNo + ";" + System.Environment.NewLine);
            strBuilder.Append("SET @Frame_TYPE ='" + escapeSql(dto.Type) + "';" + System.Environment.NewLine);
            // Anything other than true emits 0.
            strBuilder.Append("SET @Frame_HIDEBANNER =" + (dto.HideBanner == true ? "1" : "0") + ";" + System.Environment.NewLine);
            strBuilder.Append("SET @Frame_CREATOR =" + (dto.Creator) + ";" + System.Environment.NewLine);
            strBuilder.Append("SET @Frame_RELEASED =" + (dto.Released == true ? "1" : "1") + ";" + System.Environment.NewLine);
            // F_ID takes @Frame_ID, while F_BANNER and F_MENU take the counters set in
            // buildInitData, the same values the banner and menu inserts used as their own IDs.
            strBuilder.Append("Insert into T_PTL_FRAME(F_NAME,F_ORDERNO,F_TYPE ,F_HIDEBANNER,F_RELEASED,F_ID,F_CREATOR,F_BANNER,F_MENU )" + System.Environment.NewLine);
            strBuilder.Append("values(@Frame_NAME,@Frame_ORDERNO,@Frame_TYPE ,@Frame_HIDEBANNER,@Frame_RELEASED,@Frame_ID,@Frame_CREATOR,@Frame_BANNER,@Frame_MENU);" + System.Environment.NewLine);
            return strBuilder;
        }

        /// <summary>
        /// 生成BANNER信息脚本
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private StringBuilder buildBanner(BannerInfoDTO dto)
        {
            StringBuilder strBuilder = new StringBuilder();
            // No banner loaded means no banner statements at all.
            if (dto == null)
            {
                return strBuilder;
            }
            strBuilder.Append("SET @Banner_NAME ='" + escapeSql(dto.Name) + "';" + System.Environment.NewLine);
            strBuilder.Append("SET @Banner_TITLE ='" + escapeSql(dto.Title) + "';" + System.Environment.NewLine);
            strBuilder.Append("SET @Banner_LOGOWIDTH =" + dto.LogoWidth + ";" + System.Environment.NewLine);
            strBuilder.Append("SET @Banner_LOGO_IMG_URL ='" + escapeSql(dto.LogoImgUrl) + "';" + System.Environment.NewLine);
            strBuilder.Append("SET @Banner_BG_IMG_URL ='" + escapeSql(dto.BgImgUrl) + "';" + System.Environment.NewLine);
            strBuilder.Append("SET @Banner_LOGOHEIGHT =" + dto.LogoHeight + ";" + System.Environment.NewLine);
            strBuilder.Append("SET @Banner_RIGHT_BG_IMG_URL ='" + escapeSql(dto.RightBgImgUrl) + "';" + System.Environment.NewLine);
            strBuilder.Append("SET @Banner_HEIGHT = " + dto.Height + ";" + System.Environment.NewLine);
            strBuilder.Append("SET @Banner_RIGHT_BG_WIDTH=" + dto.RightBgWidth + ";" + System.Environment.NewLine);
            strBuilder.Append("SET @Banner_LOGO_TOP =" + dto.LogoTop + ";" + System.Environment.NewLine);
            strBuilder.Append("SET @Banner_LOGO_LEFT =" + dto.LogoLeft + ";" + System.Environment.NewLine);
            strBuilder.Append("SET @Banner_LEFT_BG_IMG_URL ='" + escapeSql(dto.LeftBgImgUrl) + "';" + System.Environment.NewLine);
            strBuilder.Append("SET @Banner_CREATOR_ID=" + dto.Creator + ";" + System.Environment.NewLine);
            // The new row's F_ID is @Frame_BANNER, the same value the frame insert later stores in
            // F_BANNER.
            strBuilder.Append("Insert into T_PTL_BANNER(F_NAME,F_TITLE,F_LOGOWIDTH,F_LOGO_IMG_URL,");
            strBuilder.Append("F_BG_IMG_URL,F_LOGOHEIGHT,F_RIGHT_BG_IMG_URL,F_ID,F_HEIGHT,F_RIGHT_BG_WIDTH,");
            strBuilder.Append("F_LOGO_TOP,F_LOGO_LEFT,F_LEFT_BG_IMG_URL,F_CREATOR_ID)" + System.Environment.NewLine);
            strBuilder.Append("values(@Banner_NAME,@Banner_TITLE,@Banner_LOGOWIDTH,@Banner_LOGO_IMG_URL,");
            strBuilder.Append("@Banner_BG_IMG_URL,@Banner_LOGOHEIGHT,@Banner_RIGHT_BG_IMG_URL,@Frame_BANNER,@Banner_HEIGHT,@Banner_RIGHT_BG_WIDTH,");
            strBuilder.Append("@Banner_LOGO_TOP,@Banner_LOGO_LEFT,@Banner_LEFT_BG_IMG_URL,@Banner_CREATOR_ID);" + System.Environment.NewLine);
            return strBuilder;
        }
        /// <summary>
        /// 生成菜单信息脚本
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="installList"></param>
        /// <param name="buildMenu"></param>
        /// <returns></returns>
        private StringBuilder buildMenu(MenuDTO dto, List<string> installList, bool buildMenu = true)
        {
            StringBuilder strBuilder = new StringBuilder();
            // Without a menu, neither the menu row nor any items are written.
            if (dto == null)
            {
                return strBuilder;
            }
            // When buildMenu is false, only items are appended; they still carry @Frame_MENU as
            // their F_MENU.
            if (buildMenu) {
                strBuilder.Append("SET @Menu_NAME = '" + escapeSql(dto.Name) + "';" + System.Environment.NewLine);
                strBuilder.Append("SET @Menu_CREATOR  =" + dto.Creator + ";" + System.Environment.NewLine);
                strBuilder.Append("Insert into T_PTL_MENU (F_ID,F_NAME,F_CREATOR)" + System.Environment.NewLine);
                strBuilder.Append("values(@Frame_MENU,@Menu_NAME,@Menu_CREATOR);" + System.Environment.NewLine);
            }

            // Items start from the menu's root item, which is itself not written; only its
            // descendants are.
            strBuilder.Append(buildMenuItem(dto.MenuItem, installList));
            return strBuilder;
        }
        /// <summary>
        /// 生成菜单项脚本
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="installList"></param>
        /// <returns></returns>
        private StringBuilder buildMenuItem(MenuItemDTO dto, List<string> installList)
        {
            // Writes the children of dto level by level: first every direct child, then a
            // recursion into each child that has children. That order gives the rows IDs
            // @MenuItem_BEGIN_ID+1, +2, and so on, and it is the same order searchParentIndex
            // counts in.
            StringBuilder strBuilder = new StringBuilder();
            if (dto == null)
            {
                return strBuilder;
            }
            // step is the parent's offset from @MenuItem_BEGIN_ID. All children in this loop share
            // one parent, so the offset is looked up once, at the first non-top-level child, and
            // reused for the rest.
            int step = 0;
            foreach (MenuItemDTO menuItemDTO in dto.ChildItem)
            {
                // Top-level items (PID "0") are filtered by installList, where a null list lets
                // all through, and they get parent ID 0.
                if (menuItemDTO.PID == "0") {
                    if (installList != null && !installList.Contains(menuItemDTO.Name))
                    {
                        continue;
                    }
                    else {
                        strBuilder.Append("SET @MenuItem_PID =0;" + System.Environment.NewLine);
                    }
                }
                else
                {
                    if (step <= 0)
                    {
                        // Example: roots A, B and C with only A and C installed, and A has
                        // children A1 and A2. Emission gives A = BEGIN+1 and C = BEGIN+2. For A1
                        // the search counts A, matches its ID and sets step = 1, so A1 and A2 get
                        // PID BEGIN+1.
                        searchParentIndex(menuDTO.MenuItem, menuItemDTO.PID, ref step, installList);
                    }
                    strBuilder.Append("SET @MenuItem_PID =@MenuItem_BEGIN_ID+" + step + ";" + System.Environment.NewLine);
                }
                // IDs advance by one per written row, so the emission order fixes each item's ID.
                strBuilder.Append("SET @MenuItem_ID =@MenuItem_ID +1 ;" + System.Environment.NewLine);
                strBuilder.Append("SET @MenuItem_NAME ='" + escapeSql(menuItemDTO.Name) + "';" + System.Environment.NewLine);
                // replaceCode returns a concat(...) expression carrying the menu ID, so the code
                // is not quoted here.
                strBuilder.Append("SET @MenuItem_CODE=" + replaceCode(menuItemDTO.Code) + ";" + System.Environment.NewLine);
                strBuilder.Append("SET @MenuItem_FULL_CODE =" + replaceCode(menuItemDTO.FullCode) + ";" + System.Environment.NewLine);
                strBuilder.Append("SET @MenuItem_IS_LEAF =" + (menuItemDTO.IsLeaf == true ? "1" : "0") + ";" + System.Environment.NewLine);
                strBuilder.Append("SET @MenuItem_ORDER_NO =" + menuItemDTO.Order + ";" + System.Environment.NewLine);
                strBuilder.Append("SET @MenuItem_LEVEL =" + menuItemDTO.Level + ";" + System.Environment.NewLine);
                strBuilder.Append("SET @MenuItem_IS_FASTMENU =" + (menuItemDTO.IsFastMenu == true ? "1" : "0") + ";" + System.Environment.NewLine);
                strBuilder.Append("SET @MenuItem_ISCATEGORY =" + (menuItemDTO.IsCategory == true ? "1" : "0") + ";" + System.Environment.NewLine);
                // Fast-menu order is written as 0 whatever the DTO holds.
                strBuilder.Append("SET @MenuItem_FASTMENU_ORDER =0;"+System.Environment.NewLine);
                // The module is resolved by code in the target database: its F_MODULE_ID if a row
                // matches, otherwise null.
                strBuilder.Append("select @Row_Count=count(*)  from T_PTL_MODULE where F_MODULE_CODE='" + escapeSql(menuItemDTO.ModuleCode) + "'; "+System.Environment.NewLine);
                strBuilder.Append("if (@Row_Count>0) then"+System.Environment.NewLine);
                strBuilder.Append("select @MenuItem_MODULE = F_MODULE_ID  from T_PTL_MODULE where F_MODULE_CODE='" + escapeSql(menuItemDTO.ModuleCode) + "'; " + System.Environment.NewLine);
                strBuilder.Append("else" + System.Environment.NewLine);
                strBuilder.Append(" set @MenuItem_MODULE=null;" + System.Environment.NewLine);
                strBuilder.Append("end;" + System.Environment.NewLine);
                strBuilder.Append("Insert into T_PTL_MENU_ITEM(F_ID,F_PID,F_NAME,F_CODE,F_FULL_CODE,F_IS_LEAF,F_ORDER_NO,F_LEVEL,");
                strBuilder.Append("F_IS_FASTMENU,F_ISCATEGORY,F_FASTMENU_ORDER,F_MODULE,F_MENU)" + System.Environment.NewLine);
                strBuilder.Append("values(@MenuItem_ID,@MenuItem_PID,@MenuItem_NAME,@MenuItem_CODE,@MenuItem_FULL_CODE,@MenuItem_IS_LEAF,@MenuItem_ORDER_NO,@MenuItem_LEVEL,");
                strBuilder.Append("@MenuItem_IS_FASTMENU,@MenuItem_ISCATEGORY,@MenuItem_FASTMENU_ORDER,@MenuItem_MODULE,@Frame_MENU);" + System.Environment.NewLine);
            }

            // The second pass recurses into children that have children, after all siblings are
            // written. Excluded roots are skipped here too, so their subtrees are dropped.
            foreach (MenuItemDTO menuItemDTO in dto.ChildItem)
            {
                if (menuItemDTO.PID == "0")
                {
                    if (installList != null && !installList.Contains(menuItemDTO.Name))
                    {
                        continue;
                    }
                }

                if (menuItemDTO.ChildItem.Count > 0)
                {
                    strBuilder.Append(buildMenuItem(menuItemDTO, installList).ToString());
                }
            }

            return strBuilder;
        }

        /// <summary>
        /// 替换脚本中字符串
        /// </summary>
        /// <param name="replaceStr"></param>
        /// <returns></returns>
        private string replaceCode(string replaceStr)
        {
            // Builds a concat expression that stitches the menu ID into a code. Because the test
            // is IndexOf > 0, a '.' or '$' at position 0 does not count. When the code has a '.',
            // each $ plus digits is replaced by '$' followed by @STR_MENU. If it has no $, each
            // '.' is replaced that way instead, e.g. a.b becomes concat('a','$',@STR_MENU,'b').
            if (replaceStr.IndexOf(".") > 0)
            {
                string searchExp = @"\$\d*";
                Regex regex = new Regex(searchExp);
                MatchCollection matches = regex.Matches(replaceStr);
                if (matches.Count > 0)
                {
                    foreach (Match match in matches)
                    {
                        replaceStr = replaceStr.Replace(match.Value, "\'+'$'+@STR_MENU+'");
                    }
                }
                else
                {
                    searchExp = @"\.";
                    regex = new Regex(searchExp);
                    matches = regex.Matches(replaceStr);
                    if (matches.Count > 0)
                    {
                        foreach (Match match in matches)
                        {
                            replaceStr = replaceStr.Replace(match.Value, "\'+'$'+@STR_MENU+'");
                        }
                    }
                }
            }
            else if (replaceStr.IndexOf("$") > 0)
            {
                // Without a '.', a $ with digits is swapped the same way: abc$12 gives
                // concat('abc','$',@STR_MENU,'').
                string searchExp = @"\$\d*";
                Regex regex = new Regex(searchExp);
                MatchCollection matches = regex.Matches(replaceStr);
                if (matches.Count > 0)
                {
                    foreach (Match match in matches)
                    {
                        replaceStr = replaceStr.Replace(match.Value, "\'+'$'+@STR_MENU+'");
                    }
                }
            }
            else
            {
                // A code with neither gets $ and the menu ID appended: abc ends as
                // concat('abc$',@STR_MENU,''), i.e. abc$1 for menu 1.
                replaceStr = replaceStr + "$'+@STR_MENU+'";
            }
            replaceStr = "\'" + replaceStr + "\'";
            // The quote-plus-quote markers inserted above become argument boundaries once every +
            // turns into a comma.
            replaceStr = "concat(" + replaceStr.Replace("+", ",") + ")";
            return replaceStr;
        }
        /// <summary>
        /// 递归查找索引
        /// </summary>
        /// <param name="sourceDTO"></param>
        /// <param name="nodeID"></param>
        /// <param name="step"></param>
        /// <param name="installList"></param>
        /// <returns></returns>
        private bool searchParentIndex(MenuItemDTO sourceDTO, string nodeID, ref int step, List<string> installList)
        {
            // Adds to step the number of counted items up to and including the one whose ID is
            // nodeID, in the order buildMenuItem writes them, and returns true once that item is
            // found. An empty nodeID finds nothing.
            bool result = false;
            if (!String.IsNullOrEmpty(nodeID))
            {
                foreach (MenuItemDTO child in sourceDTO.ChildItem)
                {
                    // Same filter as buildMenuItem: non-top-level items always count, and
                    // top-level ones count only when installed or when the list is null.
                    if (child.PID != "0" || installList == null || installList.Contains(child.Name))
                    {
                        step += 1;
                        if (child.ID == nodeID)
                        {
                            return true;
                        }
                    }
                }

                // The search descends only after every direct child is counted, one child's
                // subtree at a time, mirroring the emission order; step keeps growing across the
                // recursion.
                foreach (MenuItemDTO child in sourceDTO.ChildItem)
                {
                    if (child.PID != "0" || installList == null || installList.Contains(child.Name))
                    {
                        result = searchParentIndex(child, nodeID, ref step, installList);
                        if (result == true)
                        {
                            return result;
                        }
                    }
                }
            }

            return false;
        }
        #endregion
    }
}
