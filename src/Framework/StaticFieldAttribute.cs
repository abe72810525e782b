using System;

namespace Framework
{
    /// <summary>  
    /// ±íÊ¾Common Áîmgr¹ÜÀí£¨µ«²»°üÀ¨½Ó¿ÚÐÍ£©
    /// </summary>  
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class StaticFieldAttribute : Attribute
    {
    }

}
