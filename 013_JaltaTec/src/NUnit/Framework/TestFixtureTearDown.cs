/*
 * Keeps the old one-time teardown attribute name working through OneTimeTearDownAttribute.
 */
using System;

namespace NUnit.Framework
{
    [Obsolete("Use OneTimeTearDownAttribute instead.")]
    public sealed class TestFixtureTearDown : OneTimeTearDownAttribute
    {
    }
}
