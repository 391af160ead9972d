<%@ WebHandler Language="C#" CodeBehind="index.ashx.cs" Class="ellavan.web.p.index" %>
