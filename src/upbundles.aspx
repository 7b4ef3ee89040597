<%@ Page Title="Atualizar cavaletes" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="upbundles.aspx.cs" Inherits="Zaltator.upbundles" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Atualizar cavaletes <a href="bundles.aspx">Cavaletes</a></h3>
        <p>Recalcula a quantidade de chapas, o m2, a espessura e o bloco de cada cavalete ativo a partir das chapas que ele tem.</p>
        <p><input type="button" value="Atualizar totais" onclick="atualiza(this);" /></p>
    </form>
    <script>
        // singledit UpdateBundlesProcess (procedimento SP_UPDATEBUNDLES)
        function atualiza(b) {
            $(b).prop('disabled', true);
            $.get('singledit.aspx', { get: 'UpdateBundlesProcess' }, function (r) { toastr.success(r == 'Sucesso' ? 'Cavaletes atualizados !' : r); }, 'text')
                .fail(function (x) { toastr.warning('Erro ao atualizar cavaletes.'); })
                .always(function () { $(b).prop('disabled', false); });
        }
    </script>
</asp:Content>
