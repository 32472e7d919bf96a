/*
 * Assembly-level attribute that holds an integer build number, which is zero when no value is
 * given.
 */
using System;

[AttributeUsage(AttributeTargets.Assembly)]
class AssemblyBuildNumber : Attribute {	public int Value { get; private set; }
	public AssemblyBuildNumber() : this( 0 )
	{
	}
	public AssemblyBuildNumber( int value )
	{
		Value = value;
	}
}
