<%@ Page Language="C#" Inherits="JalraNo.Feedsource.Web.Default" %>
