<%@ WebHandler Language="C#" CodeBehind="QR.ashx.cs" Class="ellavan.web.QR" %>
