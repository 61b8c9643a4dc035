using System;

namespace Entidades.Contracts.Attributes;

/// <summary>
/// Marca una propiedad que no debe bindearse automáticamente.
/// </summary>
[AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
public sealed class NoBindAttribute : Attribute
{
}
