<%@ Page Language="C#" Inherits="Melleto.Web._Default" %>
