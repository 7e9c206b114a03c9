using System;
using System.Collections;

namespace RalreDor.OutSpoken.PhraseGenerator
{
    /// <summary>
    /// Statistical model that stores the probability 
    /// distribution of a given token.
    /// </summary>
    [Serializable]
    class StatisticalModel
    {
        /// <summary>
        /// Maps each prior token to a Hashtable of following tokens and their integer counts.
        /// </summary>
        private Hashtable _priors;
        /// <summary>
        /// Rebuilt lazily from _priors; holds, per prior, each following token's share of that
        /// prior's total count.
        /// </summary>
        private Hashtable _normalizedModel;
        /// <summary>
        /// Starts dirty so the first GetToken computes statistics even when no token was added.
        /// </summary>
        private bool _isDirty = true;
        /// <summary>
        /// Shared by every model, so draws made within one clock tick still differ; locked, like
        /// the statistics.
        /// </summary>
        private static Random _random = new Random();

        /// <summary>
        /// Initializes a new instance of the StatisticalModel class
        /// </summary>
        public StatisticalModel()
        {
            _priors = new Hashtable();
        }

        /// <summary>
        /// Adds a token to the prior.
        /// </summary>
        /// <param name="prior">Prior item.</param>
        /// <param name="token">Current item.</param>
        public void AddToken(string prior, string token)
        {
            // Any new token invalidates the normalized table, which GetToken rebuilds on next use.
            _isDirty = true;

            Hashtable tokens;
            // if model already has the prior
            if (_priors.ContainsKey(prior))
            {
                tokens = (Hashtable)_priors[prior];
                // if model already has the token
                if (tokens.ContainsKey(token))
                    tokens[token] = (int)tokens[token] + 1;
                else
                    // new token for prior
                    tokens.Add(token, 1);
            }
            else
            {
                // new prior/token
                tokens = new Hashtable();
                tokens.Add(token, 1);
                _priors.Add(prior, tokens);
            }
        }

        /// <summary>
        /// Returns a token based on the priors 
        /// probability distribution.
        /// </summary>
        /// <param name="prior">Prior token.</param>
        /// <returns>Selected token, or null when the prior is unknown.</returns>
        public string GetToken(string prior)
        {
            // Mails speak on several threads at once, so one thread computes and the rest wait.
            lock (_priors)
                if (_isDirty)
                    ComputeStatistics();
            if (_normalizedModel.ContainsKey(prior))
            {
                Hashtable tokenModel = (Hashtable)_normalizedModel[prior];
                double probability;
                lock (_random)
                    probability = _random.NextDouble();
                double cumulative = 0.0;
                foreach (string token in tokenModel.Keys)
                {
                    cumulative += (double)tokenModel[token];
                    // Roulette selection: with shares a 0.5, b 0.3, c 0.2 and a draw of 0.6, the
                    // sum reaches 0.8 at b, so b is chosen; key order changes which token each
                    // range maps to but not its width.
                    if (cumulative >= probability) return token;
                }
                // Reached only when rounding leaves the running sum just below the draw.
                return string.Empty;
            }
            else
                return null;
        }

        private void ComputeStatistics()
        {
            _normalizedModel = new Hashtable();
            foreach (string prior in _priors.Keys)
            {
                Hashtable priorModel = new Hashtable();
                Hashtable tokens = (Hashtable)_priors[prior];
                // Each prior has at least one token with count one or more, so totalCount is never
                // zero here.
                int totalCount = 0;
                foreach (string token in tokens.Keys)
                    totalCount += (int)tokens[token];
                foreach (string token in tokens.Keys)                
                    priorModel.Add(token, Convert.ToDouble(tokens[token],
                        System.Globalization.CultureInfo.CurrentCulture) / 
                        Convert.ToDouble(totalCount,
                        System.Globalization.CultureInfo.CurrentCulture));
                _normalizedModel.Add(prior, priorModel);
            }
            // Cleared only after every prior is normalized, so an exception part way leaves the
            // model dirty and retried.
            _isDirty = false;
        }

    }
}
