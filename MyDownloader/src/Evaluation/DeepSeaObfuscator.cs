/*
 * Defines an attribute that holds one string, passed at construction and kept in a read-only
 * field.
 */
using System;

namespace Evaluation;

internal sealed class DeepSeaObfuscator(string d) : Attribute
{
    internal readonly string Warning = d;
}
