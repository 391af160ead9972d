<%@ Application Codebehind="Global.asax.cs" Inherits="ellavan.web.Global" Language="C#" %>
