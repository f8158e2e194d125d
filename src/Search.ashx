<%@ WebHandler Language="C#" Class="SearchHandler" %>
