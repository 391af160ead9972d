<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="index.aspx.cs" Inherits="ellavan.web.index" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title><%: GetGlobalResources("Resource", "Title") %></title>
</head>
<body>
    <h1><%: GetGlobalResources("Resource", "Title") %></h1>
    <label for="accode"><%: this["CodeLabel"] %></label>
    <input type="text" id="accode" value="<%: Request_QR_Code %>" />
    <input type="hidden" id="channelType" value="<%: channelType %>" />
    <input type="hidden" id="language" value="<%: Getlanguage() %>" />
    <input type="hidden" id="info" value="<%: info %>" />
    <button type="button" id="check"><%: this["CheckButton"] %></button>
    <p id="reply"></p>
    <script>
        document.getElementById("check").onclick = function () {
            var form = new URLSearchParams();
            ["language", "accode", "info", "channelType"].forEach(function (name) {
                form.append(name, document.getElementById(name).value);
            });
            fetch("Ajax/FWcode.ashx", { method: "POST", body: form })
                .then(function (response) { return response.text(); })
                .then(function (reply) { document.getElementById("reply").textContent = reply; });
        };
    </script>
</body>
</html>
