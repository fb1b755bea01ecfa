/*
 * Holds a member's reflection info and Type, and whether it is a field.
 */
namespace LitJson
{
	using System;
	using System.Reflection;

	internal struct PropertyMetadata
	{
		public MemberInfo Info;
		public bool IsField;
		public Type Type;
	}
}
