// ReSharper disable all

using System;

namespace MELTAZA.LANLEBEX.DeviceRemoting.Annotations
{
    #region Annotations ReSharper

    #region CollectionAccessType enum

    /// <summary>
    /// Describes whether the function mutates the content of a collection 
    /// </summary>
    [Flags]
    public enum CollectionAccessType
    {
        /// <summary>Method does not use or modify content of the collection.</summary>
        None = 0,
        
        /// <summary>Method only reads content of the collection but does not modify it.</summary>
        Read = 1,
        
        /// <summary>Method can change content of the collection but does not add new elements.</summary>
        ModifyExistingContent = 2,
        
        /// <summary>Method can add new elements to the collection.</summary>
        UpdatedContent = ModifyExistingContent | 4
    }
    
    #endregion

    #region ImplKindFlags enum

    /// <summary>
    /// Indicates the kind of implicit usage.
    /// </summary>
    /// <seealso cref="ImplicitUseTargetFlags"/>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Values are bit flags combined with |. Default is 1 | 2 | 4 = 7, which leaves out
        /// InstantiatedNoFixedConstructorSignature (8).
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        /// <summary>
        /// Only entity marked with attribute considered used.
        /// </summary>
        Access = 1,

        /// <summary>
        /// Indicates implicit assignment to a member.
        /// </summary>
        Assign = 2,

        /// <summary>
        /// Indicates implicit instantiation of a type with fixed constructor signature.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,

        /// <summary>
        /// Indicates implicit instantiation of a type.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }
    #endregion

    #region ImplTargetFlags enum

    /// <summary>
    /// Specify what is considered to be used implicitly when marked.
    /// </summary>
    /// <seealso cref="ImplicitUseKindFlags"/>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default equals Itself (1), so members are not covered unless Members or WithMembers is
        /// given.
        /// </summary>
        Default = Itself,

        /// <summary>
        /// Only the marked entity itself counts as used.
        /// </summary>
        Itself = 1,

        /// <summary>Members of entity marked with attribute are considered used.</summary>
        Members = 2,

        /// <summary>Entity marked with attribute and all its members considered used.</summary>
        WithMembers = Itself | Members
    }
    
    #endregion

    #region AssertionCondition Enum

    /// <summary>
    /// Tells analysis which value of a marked parameter lets an assertion method continue. Any
    /// other value is treated as stopping execution.
    /// </summary>
    public enum AssertionConditionType
    {
        /// <summary>
        /// Indicates that the marked parameter should be evaluated to true.
        /// </summary>
        IS_TRUE,

        /// <summary>
        /// Indicates that the marked parameter should be evaluated to false.
        /// </summary>
        IS_FALSE,

        /// <summary>
        /// Indicates that the marked parameter should be evaluated to null value.
        /// </summary>
        IS_NULL,

        /// <summary>
        /// Indicates that the marked parameter should be evaluated to not null value.
        /// </summary>
        IS_NOT_NULL,
    }
    
    #endregion

    #endregion
}
