// Replaces the Entitas library (0.31 API): matchers compared by value, and reactive triggers.
using System.Linq;

namespace Entitas
{
    public interface IMatcher
    {
        int[] indices { get; }
        bool Matches(Entity entity);
    }

    public interface IAllOfMatcher : IMatcher
    {
        INoneOfMatcher NoneOf(params IMatcher[] matchers);
    }

    public interface INoneOfMatcher : IMatcher
    {
    }

    public class Matcher : IAllOfMatcher, INoneOfMatcher
    {
        readonly int[] _allOfIndices;
        readonly int[] _noneOfIndices;
        readonly int[] _indices;
        readonly int _hash;

        Matcher(int[] allOfIndices, int[] noneOfIndices)
        {
            _allOfIndices = allOfIndices;
            _noneOfIndices = noneOfIndices;
            _indices = allOfIndices.Union(noneOfIndices).ToArray();
            _hash = 17;
            foreach (var index in allOfIndices)
            {
                _hash = _hash * 31 + index;
            }
            foreach (var index in noneOfIndices)
            {
                _hash = _hash * 37 + index + 1000;
            }
        }

        public int[] indices { get { return _indices; } }

        public static IAllOfMatcher AllOf(params int[] indices)
        {
            return new Matcher(normalize(indices), new int[0]);
        }

        // Each argument is a single-index matcher, as the generated ones are, so AllOf(X) equals X.
        public static IAllOfMatcher AllOf(params IMatcher[] matchers)
        {
            return AllOf(matchers.SelectMany(m => m.indices).ToArray());
        }

        /// <summary>
        /// Returns a new matcher that adds to the none-of indices this one already had, and leaves
        /// this one unchanged. Entitas instead sets the none-of indices on the matcher it is called
        /// on and returns that same instance.
        /// </summary>
        public INoneOfMatcher NoneOf(params IMatcher[] matchers)
        {
            return new Matcher(_allOfIndices, normalize(_noneOfIndices.Concat(matchers.SelectMany(m => m.indices))));
        }

        public bool Matches(Entity entity)
        {
            return entity.HasComponents(_allOfIndices) && !entity.HasAnyComponent(_noneOfIndices);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Matcher;
            return other != null && other._hash == _hash
                && other._allOfIndices.SequenceEqual(_allOfIndices) && other._noneOfIndices.SequenceEqual(_noneOfIndices);
        }

        public override int GetHashCode()
        {
            return _hash;
        }

        public override string ToString()
        {
            return "AllOf(" + string.Join(", ", _allOfIndices) + ")" + (_noneOfIndices.Length > 0 ? ".NoneOf(" + string.Join(", ", _noneOfIndices) + ")" : "");
        }

        static int[] normalize(System.Collections.Generic.IEnumerable<int> indices)
        {
            return indices.Distinct().OrderBy(i => i).ToArray();
        }
    }

    public enum GroupEventType
    {
        OnEntityAdded,
        OnEntityRemoved
    }

    public struct TriggerOnEvent
    {
        public IMatcher trigger;
        public GroupEventType eventType;

        public TriggerOnEvent(IMatcher trigger, GroupEventType eventType)
        {
            this.trigger = trigger;
            this.eventType = eventType;
        }
    }

    public static class TriggerOnEventMatcherExtension
    {
        public static TriggerOnEvent OnEntityAdded(this IMatcher matcher)
        {
            return new TriggerOnEvent(matcher, GroupEventType.OnEntityAdded);
        }
    }
}
