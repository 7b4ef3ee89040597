<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" %>
