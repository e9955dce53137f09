// Stand-in for the Zenject dependency-injection library: [Inject] fields, bindings, IInitializable,
// MonoInstaller and a scene context that injects every loaded scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class InjectAttribute : Attribute
	{
	}

	public interface IInitializable
	{
		void Initialize();
	}

	public class ZenjectException : Exception
	{
		public ZenjectException(string message) : base(message) { }
	}

	public class DiContainer
	{
		public class Binder
		{
			internal readonly Type[] contracts;
			internal Type concrete;
			internal object instance;
			internal Binder(Type[] contracts, Type concrete) { this.contracts = contracts; this.concrete = concrete; }
			public Binder To<T>() { concrete = typeof(T); return this; }
			/// <summary>
			/// AsSingle is empty in this stub, where every binding already shares one instance per
			/// concrete type through Instance. In Zenject it sets the single scope, and a binding
			/// made without it gives a new object on each resolve.
			/// </summary>
			public void AsSingle() { }
			public void FromInstance(object value) { instance = value; }
		}

		private readonly List<Binder> _bindings = new List<Binder>();
		private readonly Dictionary<Type, object> _singles = new Dictionary<Type, object>();

		public DiContainer()
		{
			Bind<DiContainer>().FromInstance(this);
		}

		public Binder Bind<T>() => Bind(typeof(T));

		public Binder Bind(params Type[] contracts)
		{
			var b = new Binder(contracts, contracts.FirstOrDefault());
			_bindings.Add(b);
			return b;
		}

		public Binder BindInterfacesAndSelfTo<T>() => Bind(typeof(T).GetInterfaces().Append(typeof(T)).ToArray()).To<T>();
		public Binder BindInterfacesTo<T>() => Bind(typeof(T).GetInterfaces()).To<T>();

		public T Resolve<T>() => (T)Resolve(typeof(T));

		public object Resolve(Type contract)
		{
			// When several bindings match, this stub takes the last one. Zenject instead throws
			// when a single resolve finds more than one match.
			var b = _bindings.LastOrDefault(x => x.contracts.Contains(contract));
			if (b == null) throw new ZenjectException("Unable to resolve " + contract.Name);
			return Instance(b);
		}

		private IEnumerable<object> ResolveAll(Type contract) =>
			_bindings.Where(x => x.contracts.Contains(contract)).Select(Instance).Distinct().ToList();

		/// <summary>One instance per concrete type, shared by every binding to it.</summary>
		private object Instance(Binder b)
		{
			if (b.instance != null) return b.instance;
			if (_singles.TryGetValue(b.concrete, out var single)) return single;
			single = Activator.CreateInstance(b.concrete, true);
			_singles[b.concrete] = single;
			Inject(single);
			return single;
		}

		public void Inject(object target)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				// Only [Inject] fields are filled here; Zenject also injects marked properties and
				// methods.
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsDefined(typeof(InjectAttribute))) continue;
					var type = f.FieldType;
					if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
					{
						var list = (IList)Activator.CreateInstance(type);
						foreach (var item in ResolveAll(type.GetGenericArguments()[0])) list.Add(item);
						f.SetValue(target, list);
					}
					else f.SetValue(target, Resolve(type));
				}
			}
		}

		internal void InitializeAll()
		{
			foreach (var i in ResolveAll(typeof(IInitializable)).Cast<IInitializable>()) i.Initialize();
		}
	}

	public abstract class MonoInstaller : MonoBehaviour
	{
		protected DiContainer Container { get; private set; }

		internal void Install(DiContainer container)
		{
			Container = container;
			InstallBindings();
		}

		public abstract void InstallBindings();
	}

	/// <summary>
	/// Runs the installers on its object, injects every component of every loaded scene and of each
	/// scene loaded later, then initializes the IInitializable bindings in binding order.
	/// </summary>
	public class SceneContext : MonoBehaviour
	{
		public DiContainer Container { get; } = new DiContainer();

		private void Awake()
		{
			foreach (var installer in GetComponents<MonoInstaller>()) installer.Install(Container);
			foreach (var scene in SceneManager.LoadedScenes) InjectScene(scene);
			SceneManager.sceneLoaded += (scene, mode) => InjectScene(scene);
			Container.InitializeAll();
		}

		private void InjectScene(Scene scene)
		{
			foreach (var root in scene.GetRootGameObjects())
				foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true))
					Container.Inject(c);
		}
	}
}
