using System;
using System.Collections.Generic;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.Nls;

/// <summary>
/// dict is static, so every instance shares one dictionary and Clear or a fallback from any
/// instance affects all of them.
/// </summary>
public abstract class BaseNls
{
    public abstract void UpdateDictionary(List<object> values);

    private bool disabled;
    public bool Disabled => disabled;
    public void SetDisabled(bool value)
    {
        this.disabled = value;
    }

    public void ToggleDisabled()
    {
        this.disabled = !this.disabled;
    }
    /// <summary>
    /// Falls back to backup when disabled or when the key is missing, then applies string.Format if
    /// args are given.
    /// </summary>
    public virtual string Translate(string key, string backup, params object[] args)
    {
        string result = null;
        if (disabled)
        {
            Log.Logger.info("DICTIONARIES ARE DISABLED");
            result = backup;
        }
        else
        {
            checkNLS();
            
            lock (dictLock)
            {
                if (dict != null) dict.TryGetValue(key, out result);

                // A missing key is stored with its backup so later lookups hit the dictionary. If
                // the key is already present, Add throws and the exception is swallowed.
                if (result == null)
                { //não existe entrada no dicionario a ser utilizado
                    Log.Logger.info($"KEY NOT FOUND IN DICTIONARY : KEY:{key} BACKUP:{backup}");
                    result = backup;
                    try
                    {
                        // This runs when dict is null too; the NullReferenceException is swallowed by
                        // the same catch.
                        dict.Add(key, result);
                    }
                    catch
                    {
                        //key was added meanwhile
                    }
                }
            }
        }
        if (args != null && args.Length>0)
        {
            // On a format error the unformatted text is returned and the error is logged.
            try { result = string.Format(result,args);}
            catch(Exception) 
            {
                Log.Logger.error($"ERROR TRANSLATING MASK:{key} ARGS:{args}");
            }
        }
        return StringUtils.repalaceSlashN(result);
    }

    protected virtual void checkNLS()
    {
    }


    /// <summary>
    /// Traduz uma chave para um pais espécifico contanto que haja dicionario que tenha sido carregado
    /// para o país informado, caso contrario retorno o valor de backup.
    /// Essa metodo existe pois as alterações de pais podem ser realizadas pelo front-end e caso 
    /// faça-se a alteração do valor da propriedade Country com os dicionarios em memoria, os 
    /// valores traduzidos , embora transparentente para o front-end, serão os do país sobreposto.
    /// </summary>
    /// <param name="key">tag a ser traduzida</param>
    /// <param name="backup">valor que será utilizado caso não seja possivel encontrar tag no idioma</param>
    /// <param name="language">idioma que deverá conter a tag</param>
    /// <returns>tag traduzida ina idioma solicitado</returns>
    public string TranslateToLanguage(string key, string backup, string language)
    {
        if (disabled)
        {
            return backup;
        }
        else
        if ( !language.IsNullOrEmpty())
        {
            // A language-specific entry is looked up as key plus "[" plus language. For example
            // "Title" with "pt" gives "Title[pt". The backup gets "[pt]" appended, and it is
            // cached under that key when no entry exists.
            return Translate(key + "[" + language, backup+ "[" + language + "]");
        }

        return Translate(key,backup);
    }

    public void Clear()
    {
        Log.Logger.info("UNLOADING DICTIONARIOS");
        var thisdict = dict;
        if (thisdict == null) return;

        thisdict.Clear();
    }

    protected static Dictionary<string, string> dict = new Dictionary<string, string>();
    private static readonly object dictLock = new object();
    private string language;
    private string country;

    /// <summary>
    /// Changing the locale only logs; the loaded dictionary is kept until Clear is called.
    /// </summary>
    public void SetLocale(string lang, string country)
    {
        if (lang != Language || country != Country)
        {
            Log.Logger.info("UNLOADING DICTIONARIOS");
            Log.Logger.info($"CHANGING LOCALE FROM {Language}-{Country} TO {lang}-{country}");
            Log.Logger.info("UNLOADING DICTIONARIOS");
        }
        this.Language = lang;
        this.Country = country;
    }

    public string Language { get => language; protected set => language = value; }
    public string Country { get => country; private set => country = value; }

    public string Locale => string.Join("-", Language, Country);

    protected BaseNls()
    {
    }
}
