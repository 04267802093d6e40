/*
 * Exercises the event bus and the proxy components that feed it. EventBusTests add handlers under
 * EventHook keys, raise them with EventBus.Invoke and check the order and text recorded in a list.
 * ProxyTests attach proxy components to GameObjects, deliver Unity messages or control events, and
 * expect them on the bus under hooks keyed by that GameObject. ApplicationEventTests checks the
 * singleton application proxy, whose hooks carry no target. The bus keeps handlers between calls,
 * so every test removes its handlers and destroys its objects in a finally block, keeping the same
 * delegate instances for removal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ludiq;
using Ludiq.Bolt;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Ludiq.Bolt.Tests
{
    public class EventBusTests
    {
        /// <summary>
        /// A hook target whose hash code always collides, so only the comparer tells targets apart.
        /// </summary>
        private sealed class Clash
        {
            /// <summary>
            /// Equals stays the object default, so two Clash instances still differ by reference;
            /// HooksMatchByIdInstanceAndTarget relies on this when it raises a hook on a second
            /// Clash.
            /// </summary>
            public override int GetHashCode() => 0;
        }

        [Fact]
        public void CustomEventReachesHandlersUntilRemoved()
        {
            var target = new GameObject("target");
            var hook = new EventHook(BoltEvents.Custom, target);
            var received = new List<string>();
            // Both handlers prefix their text, so the recorded list shows which handler ran and in
            // what order.
            Action<string> first = args => received.Add("first " + args);
            Action<string> second = args => received.Add("second " + args);

            try
            {
                EventBus.Add(hook, first);
                EventBus.Add(hook, second);
                // A freshly built hook with the same id and target reaches the handlers stored
                // under hook, so hooks compare by value; both run in the order they were added:
                // 'first a', then 'second a'.
                EventBus.Invoke(new EventHook(BoltEvents.Custom, target), "a");

                // After first is removed, 'b' reaches only second; after second is removed too,
                // 'c' reaches nobody, which gives the three expected entries.
                EventBus.Remove(hook, first);
                EventBus.Invoke(hook, "b");

                EventBus.Remove(hook, second);
                EventBus.Invoke(hook, "c");

                Assert.Equal(new[] { "first a", "second a", "second b" }, received);
            }
            finally
            {
                // These removals repeat the ones in the body; Remove leaves the list alone for a
                // handler it doesn't hold, so cleanup stays harmless whether or not the body got
                // that far.
                EventBus.Remove(hook, first);
                EventBus.Remove(hook, second);
                UnityEngine.Object.Destroy(target);
            }
        }

        [Fact]
        public void HooksMatchByIdInstanceAndTarget()
        {
            var target = new GameObject("target");
            var other = new GameObject("other");
            // Built from the same declaring type and member name as BoltEvents.Custom, but as a
            // separate EventHookID object; the expected list has no 'same name' entry, so ids
            // match by instance, not by name.
            var sameName = new EventHookID(typeof(BoltEvents), nameof(BoltEvents.Custom));
            var received = new List<string>();
            Action<string> onTarget = args => received.Add("target " + args);
            Action<string> onOther = args => received.Add("other " + args);
            Action<string> onSameName = args => received.Add("same name " + args);
            Action<string> onGlobal = args => received.Add("global " + args);
            var targetHook = new EventHook(BoltEvents.Custom, target);
            var otherHook = new EventHook(BoltEvents.Custom, other);
            var sameNameHook = new EventHook(sameName, target);
            // Converted from the id alone, giving a hook with no target; only a target-less invoke
            // such as 'y' reaches it.
            EventHook globalHook = BoltEvents.Custom;
            // Registered with onOther, so a match on this hook would add an 'other' entry to the
            // list.
            var clash = new EventHook(BoltEvents.Custom, new Clash());

            try
            {
                EventBus.Add(targetHook, onTarget);
                EventBus.Add(otherHook, onOther);
                EventBus.Add(sameNameHook, onSameName);
                EventBus.Add(globalHook, onGlobal);
                EventBus.Add(clash, onOther);

                // Raises the id with a target directly; only targetHook matches, since otherHook
                // has another target, globalHook has none and sameNameHook holds another id
                // object.
                EventBus.Invoke(BoltEvents.Custom, target, "x");
                // 'y' carries no target, so it reaches globalHook and not targetHook.
                EventBus.Invoke(new EventHook(BoltEvents.Custom), "y");
                // A second Clash shares the hash code with the registered one but is a different
                // object, so 'z' reaches nothing.
                EventBus.Invoke(new EventHook(BoltEvents.Custom, new Clash()), "z");

                Assert.Equal(new[] { "target x", "global y" }, received);
            }
            finally
            {
                EventBus.Remove(targetHook, onTarget);
                EventBus.Remove(otherHook, onOther);
                EventBus.Remove(sameNameHook, onSameName);
                EventBus.Remove(globalHook, onGlobal);
                EventBus.Remove(clash, onOther);
                UnityEngine.Object.Destroy(target);
                UnityEngine.Object.Destroy(other);
            }
        }

        [Fact]
        public void InvokeSkipsHandlersOfAnotherArgumentType()
        {
            // The GameObject is only reachable through hook.target, which the finally block casts
            // back to destroy it.
            var hook = new EventHook(BoltEvents.Custom, new GameObject("target"));
            var received = new List<string>();
            Action<string> onString = args => received.Add("string " + args);
            Action<int> onInt = args => received.Add("int " + args);
            Action<EmptyEventArgs> onEmpty = args => received.Add("empty");

            try
            {
                EventBus.Add(hook, onString);
                EventBus.Add(hook, onInt);
                EventBus.Add(hook, onEmpty);

                // Three handlers of different argument types share one hook, and each invoke
                // reaches only the handler whose type matches: 3 reaches the int handler, 's' the
                // string one.
                EventBus.Invoke(hook, 3);
                EventBus.Invoke(hook, "s");
                // Invoke with no argument reaches the EmptyEventArgs handler and none of the
                // others, giving 'empty' last.
                EventBus.Invoke(hook);

                Assert.Equal(new[] { "int 3", "string s", "empty" }, received);
            }
            finally
            {
                EventBus.Remove(hook, onString);
                EventBus.Remove(hook, onInt);
                EventBus.Remove(hook, onEmpty);
                UnityEngine.Object.Destroy((GameObject)hook.target);
            }
        }

        [Fact]
        public void HandlersRemovedDuringDispatchAreSkippedAndAddedOnesWait()
        {
            var hook = new EventHook(BoltEvents.Custom, new GameObject("target"));
            var received = new List<string>();
            Action<string> removed = args => received.Add("removed " + args);
            Action<string> added = args => received.Add("added " + args);
            Action<string> first = null;
            // The handler changes the bus for this same hook while that hook is being dispatched.
            first = args =>
            {
                received.Add("first " + args);

                // The change happens only during the 'a' dispatch, so the 'b' dispatch doesn't add
                // a second copy of added.
                if (args == "a")
                {
                    EventBus.Remove(hook, removed);
                    EventBus.Add(hook, added);
                }
            };

            try
            {
                EventBus.Add(hook, first);
                EventBus.Add(hook, removed);

                // During 'a' only first runs: removed is skipped though it was listed when
                // dispatch began, and added waits for the next invoke. During 'b' the list is
                // first then added, giving 'first b', 'added b'.
                EventBus.Invoke(hook, "a");
                EventBus.Invoke(hook, "b");

                Assert.Equal(new[] { "first a", "first b", "added b" }, received);
            }
            finally
            {
                // added is removed here too, since first put it on the bus during the body.
                EventBus.Remove(hook, first);
                EventBus.Remove(hook, removed);
                EventBus.Remove(hook, added);
                UnityEngine.Object.Destroy((GameObject)hook.target);
            }
        }

        // Remove takes off one stored copy per call and leaves the list alone for a handler it
        // doesn't hold (null included); once the last copy is gone the hook takes new handlers.
        [Fact]
        public void RemoveTakesOffOneCopyOfAHeldHandler()
        {
            var hook = new EventHook(BoltEvents.Custom, new GameObject("target"));
            var received = new List<string>();
            Action<string> a = args => received.Add("a" + args);
            Action<string> b = args => received.Add("b" + args);

            try
            {
                // The list becomes a, b, a; removing null changes nothing, so '1' gives a1, b1,
                // a1.
                EventBus.Add(hook, a);
                EventBus.Add(hook, b);
                EventBus.Add(hook, a);
                EventBus.Remove(hook, null);
                EventBus.Invoke(hook, "1");

                // One copy of a goes, and '2' gives b2 before a2, so the earlier copy was taken
                // and the list is now b, a.
                EventBus.Remove(hook, a);
                EventBus.Invoke(hook, "2");

                // These empty the list, the second Remove of b finding nothing; adding b
                // afterwards works, so '3' gives b3 alone.
                EventBus.Remove(hook, a);
                EventBus.Remove(hook, b);
                EventBus.Remove(hook, b);
                EventBus.Add(hook, b);
                EventBus.Invoke(hook, "3");

                Assert.Equal(new[] { "a1", "b1", "a1", "b2", "a2", "b3" }, received);
            }
            finally
            {
                EventBus.Remove(hook, a);
                EventBus.Remove(hook, b);
                UnityEngine.Object.Destroy((GameObject)hook.target);
            }
        }

        // A handler that raises another hook with the same argument type doesn't cut off the
        // outer dispatch.
        [Fact]
        public void NestedInvokeLetsTheOuterDispatchFinish()
        {
            var outer = new EventHook(BoltEvents.Custom, new GameObject("outer"));
            var inner = new EventHook(BoltEvents.Custom, new GameObject("inner"));
            var received = new List<string>();
            Action<string> first = args =>
            {
                received.Add("first " + args);
                EventBus.Invoke(inner, "y");
            };
            Action<string> second = args => received.Add("second " + args);
            Action<string> nested = args => received.Add("nested " + args);

            try
            {
                EventBus.Add(outer, first);
                EventBus.Add(outer, second);
                EventBus.Add(inner, nested);

                // Trace: first records 'first x', its nested invoke records 'nested y', and only
                // then does the outer dispatch reach second, giving 'second x' last.
                EventBus.Invoke(outer, "x");

                Assert.Equal(new[] { "first x", "nested y", "second x" }, received);
            }
            finally
            {
                EventBus.Remove(outer, first);
                EventBus.Remove(outer, second);
                EventBus.Remove(inner, nested);
                UnityEngine.Object.Destroy((GameObject)outer.target);
                UnityEngine.Object.Destroy((GameObject)inner.target);
            }
        }

        [Fact]
        public void ThrowingHandlerIsLoggedWithTargetAndOthersRun()
        {
            var target = new GameObject("thrower target");
            var hook = new EventHook(BoltEvents.Custom, target);
            var received = new List<string>();
            // The exception's message includes the argument, which the log assertion looks for.
            Action<string> throws = args => throw new InvalidOperationException("handler failed on " + args);
            Action<string> after = args => received.Add(args);
            // Console.Error is replaced by this writer while the hook is invoked, so the log
            // written there can be read back; the old writer is kept to put back.
            var error = new StringWriter();
            var previousError = Console.Error;

            try
            {
                EventBus.Add(hook, throws);
                EventBus.Add(hook, after);
                // Redirected only after the handlers are added, so just the invoke's output is
                // captured.
                Console.SetError(error);

                EventBus.Invoke(hook, "z");
            }
            finally
            {
                // The standard error writer goes back first, before the rest of the cleanup; the
                // assertions sit after the finally block, so they run with Console.Error restored.
                Console.SetError(previousError);
                EventBus.Remove(hook, throws);
                EventBus.Remove(hook, after);
                UnityEngine.Object.Destroy(target);
            }

            // The throwing handler ran first, yet after still received 'z'.
            Assert.Equal(new[] { "z" }, received);
            var log = error.ToString();
            Assert.Contains("[Exception] System.InvalidOperationException: handler failed on z", log);
            // The log names the hook's target, by its name and type, as the context of the
            // failure.
            Assert.Contains("(context: thrower target (UnityEngine.GameObject))", log);
        }
    }

    public class ProxyTests
    {
        /// <summary>
        /// Registers a handler on the hook for the target, records what it receives as "name:value",
        /// and returns the remover.
        /// </summary>
        private static Action Listen<T>(EventHookID id, GameObject target, List<string> received, string name)
        {
            var hook = new EventHook(id, target);
            Action<T> handler = args => received.Add($"{name}:{args}");
            EventBus.Add(hook, handler);
            // Returning a closure over this hook and this handler instance lets the caller remove
            // exactly the delegate that was added.
            return () => EventBus.Remove(hook, handler);
        }

        [Fact]
        public void ObjectMessagesReachTheBusWithTheirGameObjectAsTarget()
        {
            var go = new GameObject("hero");
            var other = new GameObject("other");
            // receivedCollision is checked by reference, so the proxy must pass on the same
            // Collision object it was sent.
            var collision = new Collision();
            Collision receivedCollision = null;
            Action<Collision> onCollision = args => receivedCollision = args;
            var received = new List<string>();
            var removers = new List<Action>();

            try
            {
                // Both objects get the same proxies, but messages go to go only; other's handlers
                // stay silent, so each proxy raises hooks keyed by its own GameObject.
                foreach (var target in new[] { go, other })
                {
                    target.AddComponent<CollisionEventProxy>();
                    target.AddComponent<JointBreakEventProxy>();
                    target.AddComponent<AnimatorEventProxy>();
                    target.AddComponent<MouseEventProxy>();
                }

                EventBus.Add(new EventHook(UnityEvents.OnCollisionEnter, go), onCollision);
                removers.Add(Listen<Collision>(UnityEvents.OnCollisionEnter, other, received, "other collision"));
                // OnCollisionExit is never sent, so this listener checks that OnCollisionEnter
                // raises only its own id.
                removers.Add(Listen<Collision>(UnityEvents.OnCollisionExit, go, received, "collision exit"));
                removers.Add(Listen<float>(UnityEvents.OnJointBreak, go, received, "joint break"));
                removers.Add(Listen<int>(UnityEvents.OnAnimatorIK, go, received, "animator IK"));
                removers.Add(Listen<EmptyEventArgs>(UnityEvents.OnMouseDown, go, received, "mouse down"));
                removers.Add(Listen<EmptyEventArgs>(UnityEvents.OnMouseDown, other, received, "other mouse down"));

                // SendMessage calls the named method, with the argument when one is given, on the
                // components of go.
                go.SendMessage("OnCollisionEnter", collision);
                go.SendMessage("OnJointBreak", 12.5f);
                go.SendMessage("OnAnimatorIK", 2);
                go.SendMessage("OnMouseDown");

                Assert.Same(collision, receivedCollision);
                // The mouse-down entry is formatted from default(EmptyEventArgs), matching the
                // text the handler records for a message sent with no argument.
                Assert.Equal(new[] { "joint break:12.5", "animator IK:2", $"mouse down:{default(EmptyEventArgs)}" }, received);
            }
            finally
            {
                EventBus.Remove(new EventHook(UnityEvents.OnCollisionEnter, go), onCollision);
                removers.ForEach(remove => remove());
                UnityEngine.Object.Destroy(go);
                UnityEngine.Object.Destroy(other);
            }
        }

        [Fact]
        public void UiEventsReachTheBusWithTheirValues()
        {
            var panel = new GameObject("panel");
            var slider = new GameObject("slider");
            var toggle = new GameObject("toggle");
            var pointer = new PointerEventData();
            var axis = new AxisEventData();
            var eventData = new List<BaseEventData>();
            var received = new List<string>();
            var removers = new List<Action>();
            // eventData collects the event objects themselves, so the assertion can check they
            // arrive unchanged.
            Action<PointerEventData> onClick = args => eventData.Add(args);
            Action<PointerEventData> onDrop = args => eventData.Add(args);
            Action<AxisEventData> onMove = args => eventData.Add(args);
            Action<PointerEventData> onScroll = args => eventData.Add(args);

            try
            {
                // Handlers are added before the proxies, and the proxies are then called directly
                // through their handler interfaces.
                EventBus.Add(new EventHook(UnityEvents.OnPointerClick, panel), onClick);
                EventBus.Add(new EventHook(UnityEvents.OnDrop, panel), onDrop);
                EventBus.Add(new EventHook(UnityEvents.OnMove, panel), onMove);
                ((IPointerClickHandler)panel.AddComponent<PointerEventProxy>()).OnPointerClick(pointer);
                ((IDropHandler)panel.AddComponent<DragAndDropEventProxy>()).OnDrop(pointer);
                ((IMoveHandler)panel.AddComponent<MoveEventProxy>()).OnMove(axis);
                EventBus.Add(new EventHook(UnityEvents.OnScroll, slider), onScroll);
                slider.AddComponent<ScrollEventProxy>();
                // Found through the interface on the GameObject; if no component implemented
                // IScrollHandler the call would be skipped and the fourth entry would be missing.
                slider.GetComponent<IScrollHandler>()?.OnScroll(pointer);

                // Each control is added before its proxy, and Start is then sent explicitly, since
                // the controls test shows a proxy hears its control only after Start.
                slider.AddComponent<Slider>();
                slider.AddComponent<SliderChangedEventProxy>();
                toggle.AddComponent<Toggle>();
                toggle.AddComponent<ToggleChangedEventProxy>();
                slider.SendMessage("Start");
                toggle.SendMessage("Start");
                removers.Add(Listen<float>(UnityEvents.OnSliderValueChanged, slider, received, "slider"));
                removers.Add(Listen<bool>(UnityEvents.OnToggleValueChanged, toggle, received, "toggle"));
                // The toggle raises only the toggle id, so this slider listener on the toggle
                // object stays silent.
                removers.Add(Listen<float>(UnityEvents.OnSliderValueChanged, toggle, received, "slider on toggle"));
                slider.GetComponent<Slider>().onValueChanged.Invoke(0.5f);
                // The value is formatted by the handler, so true is recorded as 'True'.
                toggle.GetComponent<Toggle>().onValueChanged.Invoke(true);

                // The same pointer object arrives for click, drop and scroll, with the axis object
                // for move, in the order they were called.
                Assert.Equal(new BaseEventData[] { pointer, pointer, axis, pointer }, eventData);
                Assert.Equal(new[] { "slider:0.5", "toggle:True" }, received);
            }
            finally
            {
                EventBus.Remove(new EventHook(UnityEvents.OnPointerClick, panel), onClick);
                EventBus.Remove(new EventHook(UnityEvents.OnDrop, panel), onDrop);
                EventBus.Remove(new EventHook(UnityEvents.OnMove, panel), onMove);
                EventBus.Remove(new EventHook(UnityEvents.OnScroll, slider), onScroll);
                removers.ForEach(remove => remove());
                UnityEngine.Object.Destroy(panel);
                UnityEngine.Object.Destroy(slider);
                UnityEngine.Object.Destroy(toggle);
            }
        }

        [Fact]
        public void ControlProxiesSubscribeInStartOnTheirOwnHook()
        {
            var button = new GameObject("button");
            var field = new GameObject("field");
            var received = new List<string>();
            var removers = new List<Action>();

            try
            {
                button.AddComponent<Button>();
                button.AddComponent<ButtonClickEventProxy>();
                field.AddComponent<InputField>();
                field.AddComponent<InputFieldEndEditEventProxy>();
                removers.Add(Listen<EmptyEventArgs>(UnityEvents.OnButtonClick, button, received, "click"));
                removers.Add(Listen<string>(UnityEvents.OnInputFieldEndEdit, field, received, "end edit"));
                removers.Add(Listen<string>(UnityEvents.OnInputFieldValueChanged, field, received, "value changed"));

                // This click comes before Start, when the proxy has not yet subscribed, so it is
                // not recorded; the click after Start is the only one that is.
                button.GetComponent<Button>().onClick.Invoke();
                button.SendMessage("Start");
                button.GetComponent<Button>().onClick.Invoke();

                // The field has only the end-edit proxy, so 'typing' reaches no handler and only
                // 'done' is recorded.
                field.SendMessage("Start");
                field.GetComponent<InputField>().onValueChanged.Invoke("typing");
                field.GetComponent<InputField>().onEndEdit.Invoke("done");

                Assert.Equal(new[] { $"click:{default(EmptyEventArgs)}", "end edit:done" }, received);
            }
            finally
            {
                removers.ForEach(remove => remove());
                UnityEngine.Object.Destroy(button);
                UnityEngine.Object.Destroy(field);
            }
        }
    }

    public class ApplicationEventTests
    {
        [Fact]
        public void ApplicationMessagesReachHandlersWithNoTarget()
        {
            // Any proxy left by an earlier run is destroyed so the test starts with no instance,
            // which the first assertion checks.
            if (Singleton<ApplicationEventProxy>.instantiated)
            {
                UnityEngine.Object.Destroy(Singleton<ApplicationEventProxy>.instance.gameObject);
            }

            var received = new List<string>();
            // Each handler is kept by id so the finally block can remove the very delegate it
            // added.
            var hooks = new Dictionary<EventHookID, Action<EmptyEventArgs>>();
            var ids = new[]
            {
                UnityEvents.OnGUI, UnityEvents.OnApplicationFocus, UnityEvents.OnApplicationLostFocus,
                UnityEvents.OnApplicationPause, UnityEvents.OnApplicationResume, UnityEvents.OnApplicationQuit,
            };

            foreach (var id in ids)
            {
                // The foreach variable is fresh on each iteration, so each handler records its own
                // member name.
                hooks[id] = args => received.Add(id.memberName);
                EventBus.Add(new EventHook(id), hooks[id]);
            }

            GameObject proxy = null;

            try
            {
                Assert.False(Singleton<ApplicationEventProxy>.instantiated);
                // A second Require keeps the same proxy object rather than making another.
                ApplicationEventProxy.Require();
                Assert.True(Singleton<ApplicationEventProxy>.instantiated);
                proxy = Singleton<ApplicationEventProxy>.instance.gameObject;
                ApplicationEventProxy.Require();

                Assert.Same(proxy, Singleton<ApplicationEventProxy>.instance.gameObject);
                Assert.Equal("Application Event Proxy", proxy.name);

                proxy.SendMessage("OnGUI");
                // Focus and pause each map to two ids by their flag: true gives OnApplicationFocus
                // and OnApplicationPause, false gives OnApplicationLostFocus and
                // OnApplicationResume.
                proxy.SendMessage("OnApplicationFocus", true);
                proxy.SendMessage("OnApplicationFocus", false);
                proxy.SendMessage("OnApplicationPause", true);
                proxy.SendMessage("OnApplicationPause", false);
                proxy.SendMessage("OnApplicationQuit");

                Assert.Equal(new[]
                {
                    "OnGUI", "OnApplicationFocus", "OnApplicationLostFocus",
                    "OnApplicationPause", "OnApplicationResume", "OnApplicationQuit",
                }, received);
            }
            finally
            {
                foreach (var pair in hooks)
                {
                    // A hook built from the id alone matches the target-less hook added above.
                    EventBus.Remove(new EventHook(pair.Key), pair.Value);
                }

                UnityEngine.Object.Destroy(proxy);
            }
        }
    }
}
