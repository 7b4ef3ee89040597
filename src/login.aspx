<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="login.aspx.cs" Inherits="Zaltator.login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>ZaltaTor - Login</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2>ZaltaTor</h2>
        <p>Usuário: <asp:TextBox ID="usuario" runat="server" /></p>
        <p>Senha: <asp:TextBox ID="senha" runat="server" TextMode="Password" /></p>
        <asp:Button ID="btnLogin" runat="server" Text="Entrar" OnClick="btnLogin_Click" />
        <p><asp:Label ID="lblmsg" runat="server" ForeColor="Red" /></p>
    </form>
</body>
</html>
