<%@ Page Language="C#" CodeBehind="adminMgr.aspx.cs" Inherits="admin_adminMgr" %>
