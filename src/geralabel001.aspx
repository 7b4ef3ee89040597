<%@ Page Title="Etiquetas" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="geralabel001.aspx.cs" Inherits="Zaltator.geralabel001" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Etiquetas de chapas</h3>
        <p>Bloco: <input id="bloco" /> <input type="button" value="Gerar etiquetas" onclick="gera();" /></p>
    </form>
    <script>
        function gera() {
            if ($.trim($('#bloco').val()) == '') { toastr.warning('Informe o bloco !'); return; }
            window.open('labels001.aspx?bloco=' + encodeURIComponent($.trim($('#bloco').val())), 'etiquetas', 'width=1000,height=700');
        }
    </script>
</asp:Content>
