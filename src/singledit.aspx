<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="singledit.aspx.cs" Inherits="Zaltator.singledit" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>ZaltaTor</title></head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
