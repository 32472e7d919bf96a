using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// Expose an IViewStateElement's. The ViewState service gives access to the root
    /// IViewStateElement and a list of IViewStateElement children.
    /// </summary>
    public interface IViewStateElement
    {
        /// <summary>
        /// <para>Gets/Sets the loading state of the IViewStateElemen.<br/>
        /// This should only be used by the ViewState service.
        /// </para>
        /// </summary>
        bool IsLoading { get; set; }

        /// <summary>
        /// <para>Gets if the IViewStateElement values changed and need to be saved. </para>
        /// </summary>
        bool IsDirty { get; }

        /// <summary>
        /// <para>Gets/Sets the value of the IViewStateElement (Usually a string).<br/>
        /// It is your responsibily to convert the values to and from a string.</para>
        /// </summary>
        string Value { get; set; }

        /// <summary>
        /// <para>Returns a child IViewStateElement. </para>
        /// </summary>
        /// <param name="name">The unique name of the child</param>
        /// <param name="create">If the child is not found, create a new one</param>
        /// <returns></returns>
        IViewStateElement GetChild(string name, bool create);

        /// <summary>
        /// <para>Gets/Sets the attribute value for the IViewSateElement.<br/> 
        /// It is your responsibility to convert the attribute values to and from a string.</para>
        /// </summary>
        /// <param name="attribute"></param>
        /// <returns></returns>
        string this[string attribute] { get; set; }

        /// <summary>
        /// <para>This method converts the value parameter to a string representation and then store it.<br/>
        /// The default conversion type for each reference type can be define through an implementation
        /// of <see cref="IViewStateTypeConverter"/>.</br>
        /// Use value types to support all possible convertion.<br/>
        /// To convert to and from your own converter pharameter, make sure Value/this[] fore reading and writing are not used.
        /// </p>
        /// </summary>
        /// <param name="value">The object to convert, can not be null.</param>
        void SetValue(object value);

        /// <summary>
        /// <para>Converts the IViewState Value to the return type.<br/>
        /// The default conversion type for each reference type can be define through an implementation
        /// of <see cref="IViewStateTypeConverter"/>.</br>
        /// </para>
        /// </summary>
        /// <typeparam name="T">The return type</typeparam>
        /// <returns></returns>
        object GetValue(Type valueType);
        /// <summary>
        /// Typed form of GetValue(Type); conversion rules come from IViewStateTypeConverter
        /// implementations.
        /// </summary>
        T GetValue<T>();

        /// <summary>
        /// <para>This method converts the value parameter to a string representation and then stores it in an attribute.<br/>
        /// Use value types to support all possible convertion.<br/>
        /// To convert to and from your own converter pharameter, make sure Value/this[] fore reading and writing are not used.
        /// </p>
        /// </summary>
        /// <param name="value"></param>
        void SetAttribute(string attribute, object value);

        /// <summary>
        /// <para>Converts the IViewState Attribute to the return type.<br/>
        /// </para>
        /// </summary>
        /// <typeparam name="T">The return type</typeparam>
        object GetAttribute(string attribute, Type valueType);
        /// <summary>
        /// Typed form of GetAttribute(string, Type).
        /// </summary>
        T GetAttribute<T>(string attribute);

        /// <summary>
        /// <para>Notify the IViewState provider of a state change.</para>
        /// </summary>
        /// <param name="properyName"></param>
        void PropertyChanged(string properyName);

        /// <summary>
        /// <para>Add all properties or member to the IViewState based on their current values.</para>
        /// <para>You may use <see cref="ViewStatePropertyAttribute"/> to control default valuess upon deserialization.</para>
        /// </summary>
        /// <param name="component"> The object to add </param>
        /// <param name="mapUnmarkedMembers"> If no <see cref="ViewStatePropertyAttribute"/> is found, use the member in deserialization (you'll want to catch that).</param>
        /// <param name="membersName"> Use reflection to get other component members. These member will also be updated upon deserialization</param>
        void AddObject(object component, bool mapUnmarkedMembers, params string[] membersName);

        /// <summary>
        /// <para>Add all properties or member to the IViewState based on their current values.</para>
        /// <para>You may use <see cref="ViewStatePropertyAttribute"/> to control default valuess upon deserialization.</para>
        /// </summary>
        /// <param name="prefix"> Prefix all keys with a given prefix</param>
        /// <param name="component"> The object to add </param>
        /// <param name="mapUnmarkedMembers"> If no <see cref="ViewStatePropertyAttribute"/> is found, use the member in deserialization (you'll want to catch that).</param>
        /// <param name="membersName"> Use reflection to get other component members. These member will also be updated upon deserialization</param>
        void AddObject(string prefix, object component, bool mapUnmarkedMembers, params string[] membersName);

        /// <summary>
        /// <para> Clear Value, Attributes and Children</para>
        /// </summary>
        void Clear();

        /// <summary>
        /// <para> Clear Children</para>
        /// </summary>
        void ClearChildren();

        /// <summary>
        /// <para> Clear Attributes</para>
        /// </summary>
        void ClearAttributes();

        /// <summary>
        /// <para>Delete the IViewStateElement from the parent IViewStateElement.</para>
        /// </summary>
        void Delete();
    }
}
