/*
 * Delegate taking the ResultData a step produced when it is done.
 */
namespace TorveNor.Design.Flow.Mapping;

public delegate void StepDone(ResultData data);
