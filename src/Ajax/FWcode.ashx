<%@ WebHandler Language="C#" CodeBehind="FWcode.ashx.cs" Class="ellavan.web.Ajax.FWcode" %>
