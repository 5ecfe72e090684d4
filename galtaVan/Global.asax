<%@ Application Inherits="galtaVan.global" Language="C#" %>
