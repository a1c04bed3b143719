/*
 * Keeps the old one-time setup attribute name working through OneTimeSetUpAttribute.
 */
using System;

namespace NUnit.Framework
{
    [Obsolete("Use OneTimeSetUpAttribute instead.")]
    public sealed class TestFixtureSetUp : OneTimeSetUpAttribute
    {
    }
}
