// Stand-in for the parameter controller (the server the Front talks to, not available): an in-memory
// server for the controller's protocol, mapped with ASP.NET Core's minimal APIs. The host registers each
// entity type with its header and, for each DropdownList header, the referenced type and its text property.
using System.Text.Json.Nodes;
using com.evrivo.lib.parametrages.Commons.DataObjects;
using com.evrivo.lib.parametrages.Commons.Enums;
using com.evrivo.lib.parametrages.Commons.Handler;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace com.evrivo.lib.parametrages.Stubs
{
    public class ParameterController
    {
        private record Registration(ParameterHeaderData Header, Dictionary<string, (Type Entity, string TextProperty)> References);

        private record Document(string Name, string ContentType, byte[] Content);

        private readonly Dictionary<string, Registration> _registrations = new();
        private readonly Dictionary<string, Dictionary<string, JsonObject>> _entities = new();
        private readonly Dictionary<string, Document> _documents = new();

        public void Register<T>(ParameterHeaderData header, Dictionary<string, (Type Entity, string TextProperty)>? references = null)
        {
            _registrations[typeof(T).FullName!] = new Registration(header, references ?? new());
            _entities[typeof(T).FullName!] = new();
        }

        public void Map(IEndpointRouteBuilder app, string prefix)
        {
            var group = app.MapGroup(prefix);
            group.MapGet("GetParameterHeaderData", (string entityName) => Handle(entityName, registration => Results.Json(registration.Header)));
            group.MapGet("GetParameterEntitiesData", (string entityName) => Handle(entityName, _ => Results.Json(new
            {
                Datas = _entities[entityName].Values.Select(entity => new
                {
                    Data = entity,
                    ForeignData = ForeignData(entityName, entity),
                    CanBeDeleted = !IsReferenced(entityName, Text(entity, "Id"))
                }).ToList()
            })));
            group.MapGet("GetSelectValues", (string entityName, string displayName) => Handle(entityName, registration =>
            {
                var (entity, textProperty) = registration.References[displayName];
                return Results.Json(_entities[entity.FullName!].Values.ToDictionary(e => Text(e, "Id"), e => Text(e, textProperty)));
            }));
            group.MapPost("AddOrUpdate", (string entityName, JsonObject entity) => Handle(entityName, _ =>
            {
                _entities[entityName][Text(entity, "Id")] = entity;
                return Results.Ok();
            }));
            group.MapDelete("Delete", (string entityName, string entityId) => Handle(entityName, _ =>
                _entities[entityName].Remove(entityId) ? Results.Ok() : Error(EParameterExceptionType.NotFound, $"L'élément {entityId} n'existe pas")));
            group.MapPost("AddDocument", async (HttpRequest request) =>
            {
                var file = (await request.ReadFormAsync()).Files[0];
                using var content = new MemoryStream();
                await file.CopyToAsync(content);
                var id = Guid.NewGuid().ToString();
                lock (this) { _documents[id] = new Document(file.FileName, file.ContentType, content.ToArray()); }
                return Results.Json(id);
            });
            group.MapGet("GetDocument", (string idDocument) =>
            {
                lock (this)
                {
                    return _documents.TryGetValue(idDocument, out var document)
                        ? Results.File(document.Content, document.ContentType, document.Name)
                        : Error(EParameterExceptionType.NotFound, $"Le document {idDocument} n'existe pas");
                }
            });
        }

        private IResult Handle(string entityName, Func<Registration, IResult> action)
        {
            lock (this)
            {
                return _registrations.TryGetValue(entityName, out var registration)
                    ? action(registration)
                    : Error(EParameterExceptionType.NotConfigured, $"L'entité {entityName} n'est pas configurée");
            }
        }

        private static IResult Error(EParameterExceptionType type, string message)
        {
            return Results.Json(new ParametrableExceptionHandler { Type = type, Message = message, StackTrace = Environment.StackTrace }, statusCode: 400);
        }

        private static string Text(JsonObject entity, string propertyName)
        {
            return entity[propertyName]?.ToString() ?? "";
        }

        private Dictionary<string, string> ForeignData(string entityName, JsonObject entity)
        {
            var registration = _registrations[entityName];
            var foreignData = new Dictionary<string, string>();

            foreach (var header in registration.Header.EntityHeaders)
            {
                var value = Text(entity, header.PropertyName);
                if (header.EParameterType == EParameterType.DropdownList)
                {
                    var (referenced, textProperty) = registration.References[header.Name];
                    foreignData[header.Name] = _entities[referenced.FullName!].TryGetValue(value, out var target) ? Text(target, textProperty) : "";
                }
                else if (header.EParameterType == EParameterType.Document)
                {
                    foreignData[header.Name] = _documents.TryGetValue(value, out var document) ? document.Name : "";
                }
            }

            return foreignData;
        }

        /// <summary>Whether another stored entity points at this one through a DropdownList property or a ChildsData link.</summary>
        private bool IsReferenced(string entityName, string id)
        {
            var links = _registrations.SelectMany(r => r.Value.Header.EntityHeaders
                    .Where(h => h.EParameterType == EParameterType.DropdownList && r.Value.References[h.Name].Entity.FullName == entityName)
                    .Select(h => (Entity: r.Key, Property: h.PropertyName)))
                .Concat(_registrations[entityName].Header.ChildsData.Select(c => (Entity: c.Key, Property: c.Value)));

            return links.Any(link => _entities.TryGetValue(link.Entity, out var entities) && entities.Values.Any(e => Text(e, link.Property) == id));
        }
    }
}
