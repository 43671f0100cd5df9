<%@ Page Language="C#" Inherits="JalraNo.Feedsource.Web.Folder" %>
