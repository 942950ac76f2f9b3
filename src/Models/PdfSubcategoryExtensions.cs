/*
 * Maps each PDFSubcategory to four localized folder names and a list of search keywords, turns a
 * folder name back into a subcategory, and finds the PDFCategory that lists a given subcategory.
 * Every folder-name table keeps the same slot order, and FolderName picks one slot, either for a
 * language passed in or for the language currently set on LocalizationManager. Recognition works
 * the other way round: MatchesFolder compares a name against all four language variants and the
 * enum identifier, and FromFolderName runs every subcategory through it. A folder created under
 * one interface language is therefore still recognized after the user switches language. The class
 * holds no state of its own, and every table is rebuilt on each call.
 */
using PDFOrganizerWindows.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PDFOrganizerWindows.Models;

/// <summary>
/// Subcategories within each PDF category for more precise classification.
/// </summary>
public static class PdfSubcategoryExtensions
{
    /// <summary>Folder name for subcategory in specific language.</summary>
    public static string FolderName(this PDFSubcategory subcategory, AppLanguage language)
    {
        // The language value is used directly as an array index. This relies on AppLanguage
        // integer values lining up with the slot order of every table below: Russian, English,
        // German, Spanish, at positions 0 to 3. For example, a language whose integer value is 1
        // reads the second slot, so Invoice gives "Invoices". Every arm, including the default,
        // has exactly four entries, so any index from 0 to 3 works for every subcategory. A value
        // outside that range makes the indexer throw instead of falling back to another language.
        return subcategory.AllFolderNames()[(int)language];
    }

    /// <summary>All folder name variants for organization and search (all languages).</summary>
    public static IReadOnlyList<string> AllFolderNames(this PDFSubcategory subcategory) =>
        subcategory switch
        {
            PDFSubcategory.BankStatement => new[] { "Банковские выписки", "Bank Statements", "Kontoauszüge", "Extractos bancarios" },
            PDFSubcategory.Invoice => new[] { "Счета и инвойсы", "Invoices", "Rechnungen", "Facturas" },
            PDFSubcategory.TaxDocument => new[] { "Налоговые документы", "Tax Documents", "Steuerdokumente", "Documentos fiscales" },
            PDFSubcategory.Receipt => new[] { "Квитанции и чеки", "Receipts", "Quittungen", "Recibos" },
            PDFSubcategory.LoanMortgage => new[] { "Кредиты и ипотека", "Loans and Mortgages", "Kredite und Hypotheken", "Préstamos e hipotecas" },
            PDFSubcategory.Salary => new[] { "Зарплата и выплаты", "Salary and Payments", "Gehalt und Zahlungen", "Salario y pagos" },
            PDFSubcategory.Budget => new[] { "Бюджет и планирование", "Budget and Planning", "Budget und Planung", "Presupuesto y planificación" },
            PDFSubcategory.Contract => new[] { "Договоры и контракты", "Contracts", "Verträge", "Contratos" },
            PDFSubcategory.PowerOfAttorney => new[] { "Доверенности", "Powers of Attorney", "Vollmachten", "Poderes notariales" },
            PDFSubcategory.CourtDocument => new[] { "Судебные документы", "Court Documents", "Gerichtsdokumente", "Documentos judiciales" },
            PDFSubcategory.License => new[] { "Лицензии и патенты", "Licenses and Patents", "Lizenzen und Patente", "Licencias y patentes" },
            PDFSubcategory.NotarialDocument => new[] { "Нотариальные документы", "Notarial Documents", "Notarielle Dokumente", "Documentos notariales" },
            PDFSubcategory.Registration => new[] { "Регистрация и уставы", "Registration and Charters", "Registrierung und Satzungen", "Registro y estatutos" },
            PDFSubcategory.Diagnosis => new[] { "Диагнозы и заключения", "Diagnoses", "Diagnosen", "Diagnósticos" },
            PDFSubcategory.LabResult => new[] { "Анализы и результаты", "Lab Results", "Laborergebnisse", "Resultados de laboratorio" },
            PDFSubcategory.Prescription => new[] { "Рецепты", "Prescriptions", "Rezepte", "Recetas" },
            PDFSubcategory.Vaccination => new[] { "Прививки и вакцины", "Vaccinations", "Impfungen", "Vacunas" },
            PDFSubcategory.MedicalCertificate => new[] { "Справки", "Medical Certificates", "Bescheinigungen", "Certificados médicos" },
            PDFSubcategory.MedicalExam => new[] { "Обследования", "Medical Exams", "Untersuchungen", "Exámenes médicos" },
            PDFSubcategory.Diploma => new[] { "Дипломы и аттестаты", "Diplomas", "Diplome und Zeugnisse", "Diplomas" },
            PDFSubcategory.Certificate => new[] { "Сертификаты", "Certificates", "Zertifikate", "Certificados" },
            PDFSubcategory.Transcript => new[] { "Транскрипты и оценки", "Transcripts and Grades", "Transkripte und Noten", "Expedientes y notas" },
            PDFSubcategory.Coursework => new[] { "Курсы и учёба", "Courses and Studies", "Kurse und Studium", "Cursos y estudios" },
            PDFSubcategory.Lecture => new[] { "Лекции и учебники", "Lectures and Textbooks", "Vorlesungen und Lehrbücher", "Conferencias y libros de texto" },
            PDFSubcategory.Passport => new[] { "Паспорта и удостоверения", "Passports and IDs", "Pässe und Ausweise", "Pasaportes y documentos" },
            PDFSubcategory.BirthCertificate => new[] { "Свидетельства о рождении", "Birth Certificates", "Geburtsurkunden", "Certificados de nacimiento" },
            PDFSubcategory.Resume => new[] { "Резюме и CV", "Resumes and CVs", "Lebensläufe", "Currículums" },
            PDFSubcategory.PersonalLetter => new[] { "Личные письма", "Personal Letters", "Persönliche Briefe", "Cartas personales" },
            PDFSubcategory.Questionnaire => new[] { "Анкеты и заявления", "Questionnaires and Applications", "Fragebögen und Anträge", "Cuestionarios y solicitudes" },
            PDFSubcategory.Recommendation => new[] { "Рекомендации", "Recommendations", "Empfehlungen", "Recomendaciones" },
            PDFSubcategory.Report => new[] { "Отчёты", "Reports", "Berichte", "Informes" },
            PDFSubcategory.Presentation => new[] { "Презентации", "Presentations", "Präsentationen", "Presentaciones" },
            PDFSubcategory.Project => new[] { "Проекты и ТЗ", "Projects and Specs", "Projekte und Lastenhefte", "Proyectos y especificaciones" },
            PDFSubcategory.MeetingMinutes => new[] { "Протоколы совещаний", "Meeting Minutes", "Besprechungsprotokolle", "Actas de reuniones" },
            PDFSubcategory.JobDescription => new[] { "Должностные инструкции", "Job Descriptions", "Stellenbeschreibungen", "Descripciones de puesto" },
            PDFSubcategory.BusinessStrategy => new[] { "Стратегия и бизнес", "Strategy and Business", "Strategie und Geschäft", "Estrategia y negocio" },
            PDFSubcategory.Ticket => new[] { "Билеты", "Tickets", "Tickets", "Billetes" },
            PDFSubcategory.HotelBooking => new[] { "Бронирование отелей", "Hotel Bookings", "Hotelbuchungen", "Reservas de hotel" },
            PDFSubcategory.Visa => new[] { "Визы и паспорта", "Visas and Passports", "Visa und Pässe", "Visados y pasaportes" },
            PDFSubcategory.BoardingPass => new[] { "Посадочные талоны", "Boarding Passes", "Bordkarten", "Tarjetas de embarque" },
            PDFSubcategory.TravelItinerary => new[] { "Маршруты", "Itineraries", "Reiserouten", "Itinerarios" },
            PDFSubcategory.TourPackage => new[] { "Туры и путёвки", "Tours and Packages", "Reisen und Pauschalreisen", "Tours y paquetes" },
            PDFSubcategory.Novel => new[] { "Романы и художественная", "Novels and Fiction", "Romane und Belletristik", "Novelas y ficción" },
            PDFSubcategory.Textbook => new[] { "Учебники", "Textbooks", "Lehrbücher", "Libros de texto" },
            PDFSubcategory.ScientificBook => new[] { "Научная литература", "Scientific Literature", "Wissenschaftliche Literatur", "Literatura científica" },
            PDFSubcategory.Biography => new[] { "Биографии", "Biographies", "Biografien", "Biografías" },
            PDFSubcategory.Encyclopedia => new[] { "Энциклопедии", "Encyclopedias", "Enzyklopädien", "Enciclopedias" },
            PDFSubcategory.ComicsManual => new[] { "Комиксы и манга", "Comics and Manga", "Comics und Manga", "Cómics y manga" },
            PDFSubcategory.LifeInsurance => new[] { "Страхование жизни", "Life Insurance", "Lebensversicherung", "Seguro de vida" },
            PDFSubcategory.HealthInsurance => new[] { "Медицинская страховка", "Health Insurance", "Krankenversicherung", "Seguro médico" },
            PDFSubcategory.CarInsurance => new[] { "Автострахование", "Car Insurance", "Kfz-Versicherung", "Seguro de coche" },
            PDFSubcategory.PropertyInsurance => new[] { "Страхование имущества", "Property Insurance", "Hausratversicherung", "Seguro de propiedad" },
            PDFSubcategory.TravelInsurance => new[] { "Туристическая страховка", "Travel Insurance", "Reiseversicherung", "Seguro de viaje" },
            PDFSubcategory.InsuranceClaim => new[] { "Страховые случаи", "Insurance Claims", "Schadensfälle", "Reclamaciones de seguro" },
            _ => new[] { "Без подкатегории", "No Subcategory", "Ohne Unterkategorie", "Sin subcategoría" }
        };

    /// <summary>
    /// Reads the singleton's CurrentLanguage on every call, so the same subcategory can give
    /// different names before and after a language switch. Code that must find an existing folder
    /// should go through MatchesFolder or FromFolderName rather than compare against this result.
    /// </summary>
    public static string FolderName(this PDFSubcategory subcategory) =>
        subcategory.FolderName(LocalizationManager.Instance.CurrentLanguage);

    /// <summary>Check if folder name matches this subcategory (any language).</summary>
    public static bool MatchesFolder(this PDFSubcategory subcategory, string folderName)
    {
        // Null, empty or whitespace-only names never match, not even for the fallback names. Input
        // is not trimmed, so " Invoices" with a leading space also fails the comparisons below.
        if (string.IsNullOrWhiteSpace(folderName)) return false;
        // The comparison is ordinal and case-insensitive, so "invoices", "RECHNUNGEN" and the enum
        // identifier "invoice" all match Invoice, and Cyrillic and accented letters fold by simple
        // invariant case mapping. None is not listed in the table, so it takes the default arm. It
        // therefore matches "No Subcategory" in any of the four languages, as well as "None".
        return subcategory.AllFolderNames().Any(name =>
            string.Equals(name, folderName, StringComparison.OrdinalIgnoreCase))
            || string.Equals(subcategory.ToString(), folderName, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Keywords are all lowercase and mix single words with multiword phrases. Some lists include
    /// terms outside the four folder languages. The same term can appear under more than one
    /// subcategory: "certificate" sits under both MedicalCertificate and Certificate, "паспорт"
    /// under Passport and Visa, and "ticket" under Receipt and Ticket. A keyword hit alone
    /// therefore does not single out one subcategory. None and any other unlisted value get an
    /// empty list, so no keyword can ever point to them.
    /// </summary>
    public static IReadOnlyList<string> Keywords(this PDFSubcategory subcategory) =>
        subcategory switch
        {
            PDFSubcategory.BankStatement => new[] { "выписка", "банк", "bank statement", "kontoauszug", "extracto bancario", "баланс", "банковский счёт", "транзакция", "перевод денег", "bank account", "bank transfer", "atm", "credit card", "transaction", "kontostand", "cuenta bancaria", "saldo", "relevé bancaire", "virement", "solde" },
            PDFSubcategory.Invoice => new[] { "счёт", "инвойс", "invoice", "rechnung", "factura", "счёт-фактура", "оплата", "payment", "zahlung", "pago", "bill", "rechnung" },
            PDFSubcategory.TaxDocument => new[] { "налог", "декларация", "tax", "steuer", "impuesto", "налоговая", "steuererklärung", "declaración de impuestos", "tax return", "налоговый" },
            PDFSubcategory.Receipt => new[] { "квитанция", "чек", "receipt", "quittung", "recibo", "кассовый", "kassenbon", "ticket" },
            PDFSubcategory.LoanMortgage => new[] { "кредит", "ипотека", "loan", "mortgage", "kredit", "hypothek", "préstamo", "hipoteca", "займ", "darlehen" },
            PDFSubcategory.Salary => new[] { "зарплата", "выплата", "salary", "payroll", "gehalt", "salario", "nómina", "заработная плата", "lohn", "payslip" },
            PDFSubcategory.Budget => new[] { "бюджет", "план", "budget", "planning", "planung", "presupuesto", "планирование", "финансовый план" },
            PDFSubcategory.Contract => new[] { "договор", "контракт", "contract", "agreement", "vertrag", "vereinbarung", "contrato", "acuerdo", "соглашение" },
            PDFSubcategory.PowerOfAttorney => new[] { "доверенность", "power of attorney", "vollmacht", "poder notarial", "доверен" },
            PDFSubcategory.CourtDocument => new[] { "суд", "иск", "court", "lawsuit", "gericht", "klage", "tribunal", "demanda", "судебное", "решение суда" },
            PDFSubcategory.License => new[] { "лицензия", "патент", "license", "patent", "lizenz", "patent", "licencia", "patente" },
            PDFSubcategory.NotarialDocument => new[] { "нотариальный", "notary", "notariell", "notarial", "нотариус" },
            PDFSubcategory.Registration => new[] { "регистрация", "устав", "registration", "charter", "registrierung", "satzung", "registro", "estatutos" },
            PDFSubcategory.Diagnosis => new[] { "диагноз", "заключение", "diagnosis", "diagnose", "diagnóstico", "диагностика" },
            PDFSubcategory.LabResult => new[] { "анализ", "результат", "lab", "blood test", "bluttest", "análisis", "labor", "анализ крови", "laboratory" },
            PDFSubcategory.Prescription => new[] { "рецепт", "prescription", "rezept", "receta", "лекарство", "medication" },
            PDFSubcategory.Vaccination => new[] { "прививка", "вакцина", "vaccination", "impfung", "vacunación", "vaccine", "impfstoff" },
            PDFSubcategory.MedicalCertificate => new[] { "справка", "certificate", "bescheinigung", "certificado", "медицинская справка" },
            PDFSubcategory.MedicalExam => new[] { "обследование", "exam", "untersuchung", "examen", "мрт", "узи", "mri", "ultrasound", "resonancia", "ecografía" },
            PDFSubcategory.Diploma => new[] { "диплом", "аттестат", "diploma", "zeugnis", "дипломная", "graduation" },
            PDFSubcategory.Certificate => new[] { "сертификат", "certificate", "zertifikat", "certificado", "сертификация" },
            PDFSubcategory.Transcript => new[] { "транскрипт", "оценка", "transcript", "grade", "transkript", "note", "expediente", "nota" },
            PDFSubcategory.Coursework => new[] { "курс", "учёба", "course", "study", "kurs", "studium", "curso", "estudio", "обучение" },
            PDFSubcategory.Lecture => new[] { "лекция", "учебник", "lecture", "textbook", "vorlesung", "lehrbuch", "conferencia", "libro de texto" },
            PDFSubcategory.Passport => new[] { "паспорт", "удостоверение", "passport", "reisepass", "pasaporte", "id", "ausweis", "documento de identidad" },
            PDFSubcategory.BirthCertificate => new[] { "свидетельство о рождении", "birth certificate", "geburtsurkunde", "certificado de nacimiento" },
            PDFSubcategory.Resume => new[] { "резюме", "cv", "resume", "lebenslauf", "currículum", "bewerbung", "curriculum" },
            PDFSubcategory.PersonalLetter => new[] { "письмо", "letter", "brief", "carta", "личное" },
            PDFSubcategory.Questionnaire => new[] { "анкета", "заявление", "questionnaire", "application", "fragebogen", "antrag", "cuestionario", "solicitud" },
            PDFSubcategory.Recommendation => new[] { "рекомендация", "recommendation", "empfehlung", "recomendación" },
            PDFSubcategory.Report => new[] { "отчёт", "report", "bericht", "informe", "отчет" },
            PDFSubcategory.Presentation => new[] { "презентация", "presentation", "präsentation", "presentación", "слайды", "slides" },
            PDFSubcategory.Project => new[] { "проект", "тз", "project", "specification", "projekt", "lastenheft", "proyecto", "especificación" },
            PDFSubcategory.MeetingMinutes => new[] { "протокол", "совещание", "minutes", "meeting", "protokoll", "besprechung", "acta", "reunión" },
            PDFSubcategory.JobDescription => new[] { "должностная инструкция", "job description", "stellenbeschreibung", "descripción del puesto" },
            PDFSubcategory.BusinessStrategy => new[] { "стратегия", "бизнес", "strategy", "business", "strategie", "geschäft", "estrategia", "negocio" },
            PDFSubcategory.Ticket => new[] { "билет", "ticket", "flugticket", "billete", "авиабилет", "поезд", "train" },
            PDFSubcategory.HotelBooking => new[] { "бронирование", "отель", "hotel", "booking", "buchung", "reserva", "гостиница" },
            PDFSubcategory.Visa => new[] { "виза", "visa", "visum", "visado", "паспорт" },
            PDFSubcategory.BoardingPass => new[] { "посадочный талон", "boarding pass", "bordkarte", "tarjeta de embarque" },
            PDFSubcategory.TravelItinerary => new[] { "маршрут", "itinerary", "route", "reiseroute", "itinerario" },
            PDFSubcategory.TourPackage => new[] { "тур", "путёвка", "tour", "package", "reise", "tour", "paquete" },
            PDFSubcategory.Novel => new[] { "роман", "художественная", "novel", "fiction", "roman", "belletristik", "novela", "ficción" },
            PDFSubcategory.Textbook => new[] { "учебник", "textbook", "lehrbuch", "libro de texto" },
            PDFSubcategory.ScientificBook => new[] { "научная", "scientific", "wissenschaft", "científico", "наука", "science" },
            PDFSubcategory.Biography => new[] { "биография", "biography", "biografie", "biografía" },
            PDFSubcategory.Encyclopedia => new[] { "энциклопедия", "encyclopedia", "enzyklopädie", "enciclopedia" },
            PDFSubcategory.ComicsManual => new[] { "комикс", "манга", "comic", "manga", "cómic" },
            PDFSubcategory.LifeInsurance => new[] { "страхование жизни", "life insurance", "lebensversicherung", "seguro de vida" },
            PDFSubcategory.HealthInsurance => new[] { "медицинская страховка", "health insurance", "krankenversicherung", "seguro médico" },
            PDFSubcategory.CarInsurance => new[] { "автострахование", "car insurance", "kfz-versicherung", "seguro de coche", "осаго", "каско" },
            PDFSubcategory.PropertyInsurance => new[] { "страхование имущества", "property insurance", "hausratversicherung", "seguro de propiedad" },
            PDFSubcategory.TravelInsurance => new[] { "туристическая страховка", "travel insurance", "reiseversicherung", "seguro de viaje" },
            PDFSubcategory.InsuranceClaim => new[] { "страховой случай", "insurance claim", "schadensfall", "reclamación de seguro", "возмещение" },
            _ => Array.Empty<string>()
        };

    /// <summary>Parse subcategory from folder name.</summary>
    public static PDFSubcategory FromFolderName(string folderName)
    {
        // Blank input returns None at once without scanning the enum. This is the same result the
        // loop would reach, because MatchesFolder rejects blank names.
        if (string.IsNullOrWhiteSpace(folderName)) return PDFSubcategory.None;

        // Enum.GetValues yields values in ascending order of their underlying numbers. If two
        // subcategories ever shared a folder variant, the one with the lower value would win. None
        // is part of the loop, so a folder named "No Subcategory" or "Sin subcategoría" returns
        // None through a real match rather than through the fallback below. Each step rebuilds
        // that subcategory's folder-name array, so one lookup walks every subcategory and its four
        // names.
        foreach (var sub in Enum.GetValues<PDFSubcategory>())
        {
            // The first match returns, and later subcategories are never checked.
            if (sub.MatchesFolder(folderName))
                return sub;
        }

        // Reached for names that match no variant and no identifier, such as "Misc" or a folder
        // named in a fifth language. Callers get the same None here as for a folder actually named
        // "No Subcategory", so they cannot tell the two cases apart.
        return PDFSubcategory.None;
    }

    /// <summary>Get main category for this subcategory.</summary>
    public static PDFCategory ParentCategory(this PDFSubcategory subcategory)
    {
        // The parent is found by asking each PDFCategory for its subcategory list, so the mapping
        // itself lives in Subcategories and this method only searches it. Categories are tried in
        // ascending numeric order, and the first list that contains the subcategory wins. A
        // subcategory listed under two categories therefore belongs to the lower-valued one.
        foreach (var cat in Enum.GetValues<PDFCategory>())
        {
            // Contains compares enum values for exact equality, so only the very same subcategory
            // value counts as a match.
            if (cat.Subcategories().Contains(subcategory))
                return cat;
        }
        // A subcategory that no category's list contains, such as a new enum value not yet placed
        // in any list, ends up in Other instead of throwing.
        return PDFCategory.Other;
    }
}
