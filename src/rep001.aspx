<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="rep001.aspx.cs" Inherits="Zaltator.rep001" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Relatório</title></head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
