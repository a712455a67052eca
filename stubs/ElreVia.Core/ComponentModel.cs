// Stand-in of the host IDE's component model: registered implementations, dependency injection,
// system instances and components created by their type GUID. Everything is kept in memory.
using System;
using System.Collections.Generic;
using System.Reflection;
using _3S.ElreVia.Core.Components;

namespace _3S.ElreVia.Core.ComponentModel
{
	public interface IDependencyInjectable
	{
		void InjectionComplete();
	}

	public interface ISingleInstanceProvider<T>
	{
		T Create();
		Guid TypeGuid { get; }
	}

	public interface ISharedSingleInstanceProvider<T>
	{
		T Value { get; }
	}

	public interface IMultipleInstancesProvider<T>
	{
		T CreateFirst();
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class InjectSingleInstanceAttribute : Attribute
	{
		public bool Shared { get; set; }
		public bool Optional { get; set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class InjectMultipleInstancesAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class InjectFrameFormAttribute : Attribute
	{
	}

	/// <summary>
	/// Registry of implementations per service type. Shared instances are created once.
	/// </summary>
	public class ComponentModel
	{
		public static readonly ComponentModel Singleton = new ComponentModel();

		private Dictionary<Type, List<Type>> _htImplementations = new Dictionary<Type, List<Type>>();
		private Dictionary<Type, object> _htShared = new Dictionary<Type, object>();
		private Dictionary<Guid, Type> _htTypesByGuid = new Dictionary<Guid, Type>();
		private IWinFormWrapperProxy _frameFormProxy;

		public void Register(Type tService, Type tImplementation)
		{
			List<Type> list;
			if (!_htImplementations.TryGetValue(tService, out list))
				_htImplementations[tService] = list = new List<Type>();
			if (!list.Contains(tImplementation))
				list.Add(tImplementation);
			RegisterTypeGuid(tImplementation);
		}

		/// <summary>
		/// Makes the types of an assembly that carry a type GUID creatable by that GUID, as the host
		/// does for a plug-in it loads.
		/// </summary>
		public void RegisterAssembly(Assembly assembly)
		{
			foreach (Type t in assembly.GetTypes())
				RegisterTypeGuid(t);
		}

		private void RegisterTypeGuid(Type t)
		{
			foreach (TypeGuidAttribute attr in t.GetCustomAttributes(typeof(TypeGuidAttribute), false))
				_htTypesByGuid[attr.Guid] = t;
		}

		public void SetFrameForm(IWinFormWrapperProxy proxy)
		{
			_frameFormProxy = proxy;
		}

		public Type GetTypeByGuid(Guid typeGuid)
		{
			Type t;
			return _htTypesByGuid.TryGetValue(typeGuid, out t) ? t : null;
		}

		public object CreateInstance(Guid typeGuid)
		{
			Type t = GetTypeByGuid(typeGuid);
			if (t == null)
				throw new ArgumentException("No component is registered with type GUID " + typeGuid);
			return Activator.CreateInstance(t, true);
		}

		internal Type GetFirstImplementation(Type tService)
		{
			List<Type> list;
			return _htImplementations.TryGetValue(tService, out list) && list.Count > 0 ? list[0] : null;
		}

		internal object GetShared(Type tService)
		{
			object o;
			if (_htShared.TryGetValue(tService, out o))
				return o;
			Type t = GetFirstImplementation(tService);
			if (t == null)
				return null;
			// one object per implementation type, whichever service it is asked for
			foreach (object shared in _htShared.Values)
				if (shared.GetType() == t)
					return _htShared[tService] = shared;
			return _htShared[tService] = Activator.CreateInstance(t, true);
		}

		/// <summary>
		/// Fills every property of the target that carries an injection attribute, then calls
		/// InjectionComplete. A provider gives null where nothing is registered; an optional injection
		/// is then left null itself.
		/// </summary>
		public void InjectDependencies(object target, Type t)
		{
			foreach (PropertyInfo pi in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				object value = null;
				InjectSingleInstanceAttribute single = (InjectSingleInstanceAttribute)Attribute.GetCustomAttribute(pi, typeof(InjectSingleInstanceAttribute));
				if (single != null)
				{
					Type tService = pi.PropertyType.GetGenericArguments()[0];
					if (single.Optional && GetFirstImplementation(tService) == null)
						continue;
					// where several implementations serve one type, the provider's name picks one
					string stName = pi.Name.EndsWith("Provider") ? pi.Name.Substring(0, pi.Name.Length - "Provider".Length) : pi.Name;
					Type tProvider = single.Shared ? typeof(SharedProvider<>) : typeof(SingleProvider<>);
					value = Activator.CreateInstance(tProvider.MakeGenericType(tService), this, stName);
				}
				else if (Attribute.IsDefined(pi, typeof(InjectMultipleInstancesAttribute)))
				{
					value = Activator.CreateInstance(typeof(MultipleProvider<>).MakeGenericType(pi.PropertyType.GetGenericArguments()[0]), this);
				}
				else if (Attribute.IsDefined(pi, typeof(InjectFrameFormAttribute)))
				{
					value = _frameFormProxy;
				}
				else
				{
					continue;
				}
				pi.SetValue(target, value, null);
			}
			IDependencyInjectable injectable = target as IDependencyInjectable;
			if (injectable != null)
				injectable.InjectionComplete();
		}

		private class SingleProvider<T> : ISingleInstanceProvider<T>
		{
			private ComponentModel _model;
			private string _stName;

			public SingleProvider(ComponentModel model, string stName)
			{
				_model = model;
				_stName = stName;
			}

			private Type Implementation
			{
				get
				{
					List<Type> list;
					Type t = _model._htImplementations.TryGetValue(typeof(T), out list) ? (list.Find(x => x.Name == _stName) ?? list[0]) : null;
					if (t == null)
						throw new InvalidOperationException("No implementation is registered for " + typeof(T).FullName);
					return t;
				}
			}

			public T Create()
			{
				return (T)Activator.CreateInstance(Implementation, true);
			}

			public Guid TypeGuid
			{
				get { return Attributes.AttributeHelper.GetTypeGuid(Implementation); }
			}
		}

		private class SharedProvider<T> : ISharedSingleInstanceProvider<T>
		{
			private ComponentModel _model;

			public SharedProvider(ComponentModel model, string stName)
			{
				_model = model;
			}

			/// <summary>
			/// Null where nothing is registered.
			/// </summary>
			public T Value
			{
				get { return (T)_model.GetShared(typeof(T)); }
			}
		}

		private class MultipleProvider<T> : IMultipleInstancesProvider<T>
		{
			private ComponentModel _model;

			public MultipleProvider(ComponentModel model)
			{
				_model = model;
			}

			public T CreateFirst()
			{
				Type t = _model.GetFirstImplementation(typeof(T));
				return t == null ? default(T) : (T)Activator.CreateInstance(t, true);
			}
		}
	}
}

namespace _3S.ElreVia.Core
{
	/// <summary>
	/// Stand-in of the host's component manager: system instances are the shared instances of the
	/// component model.
	/// </summary>
	public class ComponentManager
	{
		public static readonly ComponentManager Singleton = new ComponentManager();

		public T GetSystemInstance<T>() where T : class
		{
			return (T)ComponentModel.ComponentModel.Singleton.GetShared(typeof(T));
		}

		public object CreateInstance(Guid typeGuid)
		{
			return ComponentModel.ComponentModel.Singleton.CreateInstance(typeGuid);
		}
	}
}

namespace _3S.ElreVia.Core.Components
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Struct | AttributeTargets.Enum)]
	public class TypeGuidAttribute : Attribute
	{
		private Guid _guid;

		public TypeGuidAttribute(string stGuid)
		{
			_guid = new Guid(stGuid);
		}

		public Guid Guid
		{
			get { return _guid; }
		}

		public static TypeGuidAttribute FromType(Type t)
		{
			return (TypeGuidAttribute)Attribute.GetCustomAttribute(t, typeof(TypeGuidAttribute), false);
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class StorageVersionAttribute : Attribute
	{
		public StorageVersionAttribute(string stVersion)
		{
			Version = stVersion;
		}

		public string Version { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Interface)]
	public class ReleasedInterfaceAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ReleasedClassAttribute : Attribute
	{
	}
}
