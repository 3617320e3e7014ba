// ReSharper disable once CheckNamespace

using System;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Interface
{
    /// <summary>
    /// Node of an IParameterTree, carrying a 32-bit Id, a name and its IParameter.
    /// </summary>
    public interface IParameterTreeItem
    {
        UInt32 Id { get; }
        string Name { get; }
        IParameter Parameter { get; }
        }
}
