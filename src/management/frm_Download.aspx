<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frm_Download.aspx.cs" Inherits="management_frm_Download" %>
