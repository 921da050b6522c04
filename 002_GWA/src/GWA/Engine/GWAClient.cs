using System;

namespace GWA.Engine
{
	[AttributeUsage(AttributeTargets.Method,Inherited=false,AllowMultiple=false)]
	internal sealed class ClientVisibleMethodAttribute : Attribute
    {
        public ClientVisibleMethodAttribute()
        {
            
        }
    }

	public class GWAGuid
	{
		object _guid;
		/// <summary>
		/// Assigning a different reference clears the cached flag, so ToString looks at the new
		/// value.
		/// </summary>
		object guid {
			get { return _guid; }
			set {
				if (_guid != value) {
					_guid = value;
					strguidcomputed = false;
				}
			}
		}

		string strguid = null;
		bool strguidcomputed = false;

		#region Constructors/Desctructors
		/// <summary>
		/// tworzy guid w sposob niejawny
		/// </summary>
		public GWAGuid()
		{
			SelfCreate();
		}
		/// <summary>
		/// create guid in explicit way
		/// </summary>
		/// <param name="guid">Object must be a string</param>
		public GWAGuid(object guid)
		{
			if (IsGuid(guid)) {
				this.guid = guid;
			}
		}

		private void SelfCreate()
		{
			guid = CreateGuid();
		}
		#endregion
		#region Static Methodes
		/// <summary>
		/// checks if obj is valid GWAGuid
		/// </summary>
		public static bool IsGuid(object guid)
		{
			if(guid==null) return false;

			return (guid is string) && ((guid as string).Trim().Length > 0);			
		}
		#endregion

		#region Methodes

		public override string ToString()
		{
			// A string guid is returned directly and never cached; only the "(null)" result sets
			// the flag.
			if (!strguidcomputed) {
				if (_guid == null) {
					strguid = "(null)";
				}
				if (_guid is string) {
					return (string)_guid;
				}
			}
			strguidcomputed = true;
			return strguid;
		}
		/// <summary>
		/// generates unique, random string with 32 chars, that might be a valid guid key. Each invokation makes different, 
		/// unique string
		/// </summary>
		public static string CreateGuid()
		{
			// Format "N" gives 32 hex digits with no hyphens.
			return Guid.NewGuid().ToString("N");
		}
		#endregion

		#region Internal static methodes
		/// <summary>
		/// creates Guid if IsGuid returned false for its argument
		/// </summary>
		/// <param name="strGuid">IN parameter. If null Guid is created.</param>
		internal static void CreateIfNeed(ref GWAGuid strGuid)
		{
			// A null instance, or one holding no usable string, is replaced by a fresh random one;
			// a valid instance is kept.
			if (strGuid == null || !IsGuid(strGuid._guid)) {
				strGuid = new GWAGuid();
			}
		}

		#endregion
	}
}
