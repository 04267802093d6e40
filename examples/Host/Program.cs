/*
 * Builds a Bolt class called Player in code, with an int variable health that defaults to 100 and
 * an event Hit that takes an int damage, and runs it through a hand-written generated component.
 * The only link between PlayerGenerated and the class data is the two guid strings: Main gives
 * them to the class members, and Bind maps them to the local ids 0 and 1 that Get, Set and Invoke
 * switch on. Main then puts the class on a game object, sends it lifecycle and engine messages
 * through the event bus, and calls members by name through the scripting API.
 */
using System;
using System.Linq;
using Ludiq.Bolt;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What the plug-in's code generator would have written for the Player class: it binds the
    /// class's members to local ids and answers the scripting API by those ids.
    /// </summary>
    public sealed class PlayerGenerated : GeneratedComponent
    {
        /// <summary>
        /// Must equal the guid that Main gives the health variable, because Bind looks the member
        /// up by this string; the same holds for HitGuid and the Hit event.
        /// </summary>
        public const string HealthGuid = "6f1c2a4e-0b8d-4c1e-9a55-3d2f7e8b1a01";
        public const string HitGuid = "6f1c2a4e-0b8d-4c1e-9a55-3d2f7e8b1a02";

        public PlayerGenerated(BoltComponent shell) : base(shell) { }

        public int health;

        /// <summary>
        /// The ids 0 and 1 bound here are the values that Get, Set and Invoke compare against, and
        /// health then takes its starting value from the bound variable.
        /// </summary>
        public override void Bind()
        {
            BindMember(HealthGuid, 0);
            BindMember(HitGuid, 1);
            health = BindVariable<int>(HealthGuid);
        }

        /// <summary>
        /// Id 0 answers from the field, boxed as an int, and any other id goes to the base class.
        /// </summary>
        public override object Get(int member) => member == 0 ? health : base.Get(member);

        public override void Set(int member, object value)
        {
            if (member != 0) base.Set(member, value);
            health = (int)value;
        }

        /// <summary>
        /// For id 1 the first argument is the damage, cast to int, so with health at 75 and damage
        /// 20, health becomes 55 before the line is printed. Any other id goes to the base class.
        /// </summary>
        public override object Invoke(int member, params object[] args)
        {
            if (member != 1) return base.Invoke(member, args);
            health -= (int)args[0];
            Console.WriteLine($"Hit({args[0]}) ran in the generated class: health is now {health}");
            return null;
        }
    }

    public static class Program
    {
        public static void Main()
        {
            // The class, as a designer would build it.
            var player = ScriptableObject.CreateInstance<BoltClass>();
            player.name = "Player";
            player.scope = BoltClassScope.Component;
            var health = new BoltClassVariable { guid = Guid.Parse(PlayerGenerated.HealthGuid), name = "health", type = typeof(int) };
            health.defaultValue = 100;
            player.variables.Add(health);
            var hit = new BoltClassEvent { guid = Guid.Parse(PlayerGenerated.HitGuid), name = "Hit" };
            hit.parameters.Add(new BoltClassEventParameter { name = "damage", type = typeof(int) });
            player.events.Add(hit);
            // Names the generated type by its full name, which ties this class to PlayerGenerated
            // above; both version ids get the same value.
            player.generatedTypeName = typeof(PlayerGenerated).FullName;
            player.liveVersionID = 1;
            player.generatedVersionID = 1;
            Console.WriteLine($"Class {player}: scope {player.scope}, shell {player.shellType.Name}, members {string.Join(", ", player.members.Select(m => m.name))}");

            // The engine's part: a game object with the class on it, and a few frames.
            var hero = new GameObject("Hero");
            var shell = hero.AddBoltComponent(player);
            Console.WriteLine($"AddBoltComponent: {shell} runs {shell.AsGenerated<PlayerGenerated>()?.GetType().Name}, shells of Player: {BoltTypeShells.OfType(player).Count()}");

            var frames = 0;
            // Each hook pairs an event name with the shell, so these four handlers are registered
            // for this shell's Start, Update, OnDisable and OnDestroy.
            EventBus.Add<EmptyEventArgs>(new EventHook(UnityEvents.Start, shell), _ => Console.WriteLine("Start reached the shell's handler"));
            // The lambda captures frames, so if each of the three Update messages reaches the
            // handler it prints frames 1, 2 and 3.
            EventBus.Add<EmptyEventArgs>(new EventHook(UnityEvents.Update, shell), _ => Console.WriteLine($"Update reached the shell's handler (frame {++frames})"));
            EventBus.Add<EmptyEventArgs>(new EventHook(UnityEvents.OnDisable, shell), _ => Console.WriteLine("OnDisable reached the shell's handler"));
            EventBus.Add<EmptyEventArgs>(new EventHook(UnityEvents.OnDestroy, shell), _ => Console.WriteLine("OnDestroy reached the shell's handler"));
            hero.SendMessage("Start");
            for (var i = 0; i < 3; i++) hero.SendMessage("Update");

            // A user's script through the scripting API, by name.
            Console.WriteLine($"Get(\"health\") = {shell.Get<int>("health")}");
            shell.Set("health", 75);
            Console.WriteLine($"Set(\"health\", 75), then Get(\"health\") = {shell.Get<int>("health")}");
            // Passes 20 as the single damage argument that the generated Invoke reads from
            // args[0].
            shell.Invoke("Hit", 20);
            Console.WriteLine($"After Invoke(\"Hit\", 20), Get(\"health\") = {shell.Get<int>("health")}");

            // Engine messages through proxies.
            hero.AddComponent<CollisionEventProxy>();
            // This hook is keyed by the game object rather than the shell, and the
            // CollisionEventProxy is added first.
            EventBus.Add<Collision>(new EventHook(UnityEvents.OnCollisionEnter, hero), collision => Console.WriteLine($"OnCollisionEnter reached the handler of {hero.name}"));
            hero.SendMessage("OnCollisionEnter", new Collision());

            var buttonObject = new GameObject("Play Button");
            var button = buttonObject.AddComponent<Button>();
            buttonObject.AddComponent<ButtonClickEventProxy>();
            // The proxy gets its Start message before the handler is added and before onClick is
            // invoked.
            buttonObject.SendMessage("Start");
            EventBus.Add<EmptyEventArgs>(new EventHook(UnityEvents.OnButtonClick, buttonObject), _ => Console.WriteLine($"OnButtonClick reached the handler of {buttonObject.name}"));
            button.onClick.Invoke();

            UnityEngine.Object.Destroy(hero);
            // Counts the Player shells again after the destroy, for comparison with the count
            // printed after AddBoltComponent.
            Console.WriteLine($"Destroyed {hero.name}: shells of Player: {BoltTypeShells.OfType(player).Count()}");
        }
    }
}
