/*
 * Contracts for state objects edited through protocol buffer builders; the generic form narrows
 * the builder type.
 */
namespace FrameWork.Data.CLR;
using System;
using Google.ProtocolBuffers;

public interface IDataState 
{
    IBuilderLite CreateBuilder();
    void Update(IBuilderLite builder, Action failCallback);
    void Refresh();
}

public interface IDataState<B> : IDataState where B : IBuilderLite
{
    new B CreateBuilder();
}
