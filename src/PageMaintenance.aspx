<%@ Page Language="C#" AutoEventWireup="true" CodeFile="PageMaintenance.aspx.cs" Inherits="Page_PageMaintenance" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>推荐项目维护</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Menu ID="menuTabs" runat="server" Orientation="Horizontal" OnMenuItemClick="menuTabs_MenuItemClick">
            <Items>
                <asp:MenuItem Text="发现页" Value="0" />
                <asp:MenuItem Text="分享页" Value="1" />
                <asp:MenuItem Text="首页" Value="2" />
            </Items>
        </asp:Menu>
        <asp:MultiView ID="mv1" runat="server">
            <asp:View ID="viewDiscover" runat="server">
                <h3>发现页-推荐项目</h3>
                <asp:ListBox ID="lbDiscoverRecommend" runat="server" SelectionMode="Multiple" />
                <asp:TextBox ID="txtDiscoverRecommend" runat="server" />
                <asp:Button ID="btnDiscoverRecommend" runat="server" Text="添加" OnClick="btnDiscoverRecommend_Click" />
                <asp:Button ID="btnRemoveDiscoverRecommendAdd" runat="server" Text="删除所选" OnClick="btnRemoveDiscoverRecommendAdd_Click" />
                <h3>发现页-热销项目</h3>
                <asp:ListBox ID="lbDiscoverHot" runat="server" SelectionMode="Multiple" />
                <asp:TextBox ID="txtDiscoverHot" runat="server" />
                <asp:Button ID="btnDiscoverHotAdd" runat="server" Text="添加" OnClick="btnDiscoverHotAdd_Click" />
                <asp:Button ID="btnRemoveDiscoverHot" runat="server" Text="删除所选" OnClick="btnRemoveDiscoverHot_Click" />
                <h3>发现页-众筹成功项目</h3>
                <asp:ListBox ID="lbDiscoverSucceed" runat="server" SelectionMode="Multiple" />
                <asp:TextBox ID="txtDiscoverSucceed" runat="server" />
                <asp:Button ID="btnDiscoverSucceedAdd" runat="server" Text="添加" OnClick="btnDiscoverSucceedAdd_Click" />
                <asp:Button ID="btnRemoveDiscoverSucceed" runat="server" Text="删除所选" OnClick="btnRemoveDiscoverSucceed_Click" />
                <h3>发现页-项目分类推荐</h3>
                <asp:DropDownList ID="ddlProjectCategory" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlProjectCategory_SelectedIndexChanged" />
                <asp:ListBox ID="lbProjectFLRecommended" runat="server" SelectionMode="Multiple" />
                <asp:TextBox ID="txtProjectNameFirstLevelRecommended" runat="server" />
                <asp:Button ID="btnAddToFLR" runat="server" Text="添加" OnClick="btnAddToFLR_Click" />
                <asp:Button ID="btnRemoveFLR" runat="server" Text="删除所选" OnClick="btnRemoveFLR_Click" />
            </asp:View>
            <asp:View ID="viewShare" runat="server">
                <h3>分享页-推荐项目</h3>
                <asp:ListBox ID="lbProjectShare" runat="server" SelectionMode="Multiple" />
                <asp:TextBox ID="txtProjectNameShare" runat="server" />
                <asp:Button ID="btnAddToShare" runat="server" Text="添加" OnClick="btnAddToShare_Click" />
                <asp:Button ID="btnRemoveSelectedShare" runat="server" Text="删除所选" OnClick="btnRemoveSelectedShare_Click" />
            </asp:View>
            <asp:View ID="viewIndex" runat="server">
                <h3>首页-推荐项目</h3>
                <asp:ListBox ID="lbProjectList" runat="server" SelectionMode="Multiple" />
                <asp:TextBox ID="txtProjectName" runat="server" />
                <asp:Button ID="btnAddToIndexRecommend" runat="server" Text="添加" OnClick="btnAddToIndexRecommend_Click" />
                <asp:Button ID="btnRemoveSelectedProject" runat="server" Text="删除所选" OnClick="btnRemoveSelectedProject_Click" />
                <h3>首页-热销项目</h3>
                <asp:ListBox ID="lbIndexHot" runat="server" SelectionMode="Multiple" />
                <asp:TextBox ID="txtProjectNameHot" runat="server" />
                <asp:Button ID="btnAddToIndexHot" runat="server" Text="添加" OnClick="btnAddToIndexHot_Click" />
                <asp:Button ID="btnRemoveSelectedIndexHot" runat="server" Text="删除所选" OnClick="btnRemoveSelectedIndexHot_Click" />
                <h3>首页-众筹成功项目</h3>
                <asp:ListBox ID="lbProjectIndexSucceed" runat="server" SelectionMode="Multiple" />
                <asp:TextBox ID="txtProjectNameIndexSucceed" runat="server" />
                <asp:Button ID="btnAddToIndexSucceed" runat="server" Text="添加" OnClick="btnAddToIndexSucceed_Click" />
                <asp:Button ID="btnRemoveSelectedIndexSucceed" runat="server" Text="删除所选" OnClick="btnRemoveSelectedIndexSucceed_Click" />
            </asp:View>
        </asp:MultiView>
    </form>
</body>
</html>
