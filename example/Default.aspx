<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="URLRewriter" %>
<%@ Import Namespace="URLRewriter.Config" %>
<%
	if (Request.QueryString["lookfor"] != null)
		new MODDALC("").InsertURL(Request.QueryString["lookfor"], Request.QueryString["sendto"], true, DateTime.Now);
	foreach (DataRow rule in RewriterUrls.GetRewriterUrls().Rules)
		Response.Write(rule["lookfor"] + " -> " + rule["sendto"] + "\n");
%>
