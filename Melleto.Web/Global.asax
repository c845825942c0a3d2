<%@ Application Language="C#" Inherits="Melleto.Web._Globals" %>
